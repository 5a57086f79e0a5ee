/*
 * Discards a number of monster cards from the combat spawner cards, filtered by creature type. In
 * choice mode, the player picks cards through the shared CardChoice UI and the action ends later
 * from DiscardChoice. Otherwise, cards are discarded at once, either randomly or from the end of
 * the list. m_counter tracks how many discards remain across both paths. Any discarded card is
 * also recorded into m_removedCards when that list exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Remove Monster Card")]
[Category("Card")]
public class RemoveMonsterCardTask : ActionTask
{
    [SerializeField, HideInInspector]
    public BBParameter<int> m_num;
    [SerializeField, HideInInspector]
    public BBParameter<CreatureType> m_creatureType = new BBParameter<CreatureType>(CreatureType.All);
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_choice = new BBParameter<bool>(true);
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_random = new BBParameter<bool>(true);
    [SerializeField, HideInInspector]
    public BBParameter<List<CardLink>> m_removedCards = new BBParameter<List<CardLink>>();

    /// <summary>
    /// Passed to Card.Discard in the automatic path. The choice path passes null instead.
    /// </summary>
    private static readonly float DISCARD_DURATION = 2.0f;

    private CardChoice m_cardChoice;

    /// <summary>
    /// How many cards are still to be discarded. It is reset from m_num on each execution and
    /// decremented per discard.
    /// </summary>
    private int m_counter = 0;

    /// <summary>
    /// Number of candidate cards still offered in the player choice.
    /// </summary>
    private int m_choiceCount = 0;

    protected override void OnExecute()
    {
        m_cardChoice = UI3D.Instance.CardChoice;

        m_counter = (int)m_num;

        List<Card> cards = new List<Card>();
        foreach(SpawnerCard card in Encounter.CombatSpawnerCards)
        {
            MonsterCard monsterCard = card as MonsterCard;
            // Only MonsterCards whose creature types include the selected type become candidates.
            // Other spawner cards are ignored.
            if(monsterCard != null && monsterCard.ContainsCreatureType((CreatureType)m_creatureType))
            {
                cards.Add(monsterCard);
            }
        }

        // Unsure if we specifically need this check but just in case
        if (m_counter > 0 && cards.Count > 0)
        {
            if (m_choice.value)
            {
                // Choice mode returns without EndAction. The action stays running until
                // DiscardChoice has discarded enough cards or run out of candidates.
                m_choiceCount = cards.Count;
                CardChoice.ChoiceData choiceData = new CardChoice.ChoiceData
                {
                    text = (int)m_num <= 1 ? UIStrings.Instance.DiscardCardPrompt : UIStrings.Instance.DiscardCardsPrompt,
                    textArgs = new string[] { m_num.ToString() },
                    cards = cards,
                    continueAction = DiscardChoice,
                    continueText = UIStrings.Instance.Discard,
                };
                m_cardChoice.SetupChoice(choiceData);
                return;
            }
            else
            {
                while(m_counter > 0 && cards.Count > 0)
                {
                    int i = 0;
                    if (m_random.value)
                    {
                        i = UnityEngine.Random.Range(0, cards.Count);
                    }
                    else
                    {
                        // The non-random path takes the last candidate. For example, with 3
                        // candidates and m_num 2, it discards index 2 and then index 1.
                        i = cards.Count - 1;
                    }

                    Card card = cards[i];
                    if(m_removedCards != null && m_removedCards.value != null)
                    {
                        // Removed cards are appended to the list, which is not cleared here.
                        m_removedCards.value.Add(new CardLink(card));
                    }
                    Card.Discard(card, DISCARD_DURATION);
                    // The card is removed from the candidate list so the loop cannot pick it
                    // again, and the loop stops once candidates run out.
                    cards.RemoveAt(i);
                    m_counter--;
                }
            }
        }
        
        EndAction();
    }

    protected override string info
    {
        get
        {
            string result = "Remove " + m_num + " Monster Cards";
            if(m_removedCards != null && m_removedCards.value != null && !m_removedCards.isNone)
            {
                result += "\nstored into " + m_removedCards.ToString();
            }
            return result;
        }
    }

    /// <summary>
    /// Called for each card the player confirms. It moves hover to the left neighbour, or failing
    /// that the right one, before discarding, so the cursor lands on a card that is still present.
    /// </summary>
    private void DiscardChoice(UISelectable a_selectable)
    {
        Card card = a_selectable.GetComponent<Card>();
        if(card != null)
        {
            UISelectable nextSelectable = (a_selectable.selectOnLeft ?? a_selectable.selectOnRight);
            if(nextSelectable != null)
            {
                UISelection.TryHover(nextSelectable);
            }
            if(m_removedCards != null && m_removedCards.value != null)
            {
                m_removedCards.value.Add(new CardLink(card));
            }
            Card.Discard(card, null);
            m_counter--;
            m_choiceCount--;
            UISelectableGroup group = m_cardChoice.SelectableGroup;
            // The choice ends when enough cards have been discarded or none remain to offer. Cards
            // returned by EndChoice are dealt back into each spawner card's activation container.
            if(m_counter <= 0 || m_choiceCount <= 0)
            {
                // Settle the remaining cards back into their containers
                List<Card> cards = m_cardChoice.EndChoice(true);
                CardBatchDeal.Data data = new CardBatchDeal.Data
                {
                    Cards = cards,
                    GetContainer = c => SpawnerCard.GetAcitvationContainer(c as SpawnerCard),
                };
                Card.Deal(data);

                // The selectable group is unlocked before the action ends, so UI input is
                // restored.
                UISelection.UnlockGroup(group);

                EndAction(true);
            }
            else
            {
                group.TitleContextText = (int)m_num <= 1 ? UIStrings.Instance.DiscardCardPrompt : UIStrings.Instance.DiscardCardsPrompt;
                // The title parameter is the number discarded so far. For example, with m_num 3
                // and m_counter 2, it shows "1".
                group.TitleContextParams = new object[] { ((int)m_num - m_counter).ToString() };
                m_cardChoice.Container.RepositionCards();
            }
        }
    }
}
