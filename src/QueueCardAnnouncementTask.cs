/*
 * Builds card announcements by grouping cards into kinds and counting them, then producing one
 * announcement per kind. A single blackboard card takes priority over the card list. Grouping uses
 * either the exact runtime type (Simple) or IsSubtypeEqual (Detailed). Each group's first card
 * serves as the template. GetAnnouncement chooses singular or plural text from the count and
 * supplies the count followed by a type description as format parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Encounter")]
[Name("Queue Card Announcement")]
public class QueueCardAnnouncementTask : QueueAnnouncementTask
{
    [SerializeField, HideInInspector]
    public DetailLevel m_detailLevel;
    public enum DetailLevel
    {
        Simple,
        Detailed,
    }

    [SerializeField, HideInInspector]
    public BBParameter<CardLink> m_card = new BBParameter<CardLink>();
    [SerializeField, HideInInspector]
    public BBParameter<List<CardLink>> m_cards = new BBParameter<List<CardLink>>();

    /// <summary>
    /// One group of matching cards: the first card seen is kept as the template for the text, and
    /// Count is how many cards fell into the group.
    /// </summary>
    class CardAnnouncementData
    {
        public Card TemplateCard;
        public int Count;

        public CardAnnouncementData(Card a_card)
        {
            TemplateCard = a_card;
            Count = 1;
        }
    }

    /// <summary>
    /// Summary text for the task, naming the single card first and the list only when no single
    /// card is set.
    /// </summary>
    protected override string info
    {
        get
        {
            if (m_card.value != null)
            {
                return (string)("Queue Card Announcement for " + m_card);
            }
            if (m_cards.value != null)
            {
                return (string)("Queue Card Announcements for " + m_cards);
            }
            return base.info;
        }
    }

    /// <summary>
    /// A lazy iterator: none of this runs until the base class enumerates it. For example, cards
    /// [A, A, B] under Simple yield two announcements, A with a count of 2 and B with a count of 1.
    /// </summary>
    protected override IEnumerable<Announcement> GetAnnoucements()
    {
        List<CardAnnouncementData> data = new List<CardAnnouncementData>();

        if(m_card.value != null)
        {
            GetCardAnnouncementData(m_card.value.Resolve(), data);
        }
        else if(m_cards.value != null)
        {
            // The list overload starts a fresh group list, which replaces the empty one created
            // above.
            data = GetCardAnnouncementData(m_cards.value.Resolve().ToList());
        }

        for(int i = 0; i < data.Count; i++)
        {
            Announcement ann = GetAnnouncement(data[i]);
            yield return ann;
        }
    }

    private List<CardAnnouncementData> GetCardAnnouncementData(List<Card> a_cards)
    {
        List<CardAnnouncementData> data = new List<CardAnnouncementData>();

        for(int i = 0; i < a_cards.Count; i++)
        {
            Card card = a_cards[i];
            GetCardAnnouncementData(card, data);
        }

        return data;
    }

    /// <summary>
    /// Later cards are compared against each group's template card, and order is preserved, so
    /// groups appear in the order their first card was met. An unexpected detail level throws
    /// rather than silently creating a group.
    /// </summary>
    private void GetCardAnnouncementData(Card a_card, List<CardAnnouncementData> a_data)
    {
        CardAnnouncementData existingData = null;
        switch (m_detailLevel)
        {
            case DetailLevel.Simple:
                existingData = a_data.FirstOrDefault( d => d.TemplateCard.GetType() == a_card.GetType() );
                break;
            case DetailLevel.Detailed:
                existingData = a_data.FirstOrDefault(d => d.TemplateCard.IsSubtypeEqual(a_card));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        if(existingData != null)
        {
            existingData.Count++;
        }
        else
        {
            CardAnnouncementData newData = new CardAnnouncementData(a_card);
            a_data.Add(newData);
        }
    }

    private Announcement GetAnnouncement(CardAnnouncementData a_data)
    {
        IStringLibraryReader text = null;
        object[] textParams;
        object[] cardTypeStringParams = a_data.TemplateCard.DetailedTypeDescParams;
        // The simple description is used when the detail level is Simple, or when the card has no
        // detailed parameters or only one.
        if (m_detailLevel == DetailLevel.Simple || cardTypeStringParams == null || cardTypeStringParams.Length == 1)
        {
            textParams = new object[]
            {
                new StringReaderParam(a_data.TemplateCard.SimpleTypeDesc, a_data.TemplateCard.StringLibrary)
            };
        }
        else
        {
            if (m_detailLevel == DetailLevel.Detailed)
            {
                textParams = new object[]
                {
                    /* { 0 } - formatted card type description */
                    new StringReaderParam(UIStrings.Instance.CardTypeDetailedTemplate, UIManager.StringLibrary, cardTypeStringParams)
                };
            }
            else
            {
                textParams = new object[1];
            }
        }
        // A count of 1 selects the singular string, and anything else selects the plural string.
        if (a_data.Count == 1)
        {
            text = UIStrings.Instance.AnnouncementCard;
        }
        else
        {
            text = UIStrings.Instance.AnnouncementCards;
        }

        // The count is shifted to the front, so the count becomes parameter {0} and the type
        // description becomes {1}. For example, 3 cards give [3, typeDesc].
        object[] finalParams = new object[textParams.Length + 1];
        // { 0 } - card count
        finalParams[0] = a_data.Count;
        for(int i = 0; i < textParams.Length; i++)
        {
            finalParams[i+1] = textParams[i];
        }
        textParams = finalParams;

        return new Announcement(text, UIManager.StringLibrary, IconData, ColourSchemeKey, textParams);
    }
}
