/*
 * Steps through a blackboard list of card links one card at a time, showing each in the
 * card-choice UI. Confirming or cancelling calls HandlePeek. HandlePeek records the card in the
 * peeked list and either deals it to the target container or sends it back. It then closes the
 * choice and calls PeekNext for the next index or EndPeeking. m_index and m_peekCard carry the
 * state between these UI callbacks.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Linq;
using System;
using System.Collections;
using UnityEngine;

[Name("Peek")]
[Category("Card")]
public class PeekTask : ActionTask, IKeywordOwner
{
    /// <summary>
    /// TopOrBottom lets the player pick the end of the container with the two choice buttons.
    /// </summary>
    public enum PeekMode
    {
        Top,
        Bottom,
        TopOrBottom
    }

    [SerializeField]
    [HideInInspector]
    public bool m_sendToTarget = false;

    [SerializeField]
    [HideInInspector]
    public PeekMode m_mode = PeekMode.Top;

    [SerializeField]
    [HideInInspector]
    public string m_overrideText = null;

    [SerializeField]
    [HideInInspector]
    public BBParameter<List<CardLink>> m_cards = new BBParameter<List<CardLink>>();

    [SerializeField]
    [HideInInspector]
    public bool m_clearList = true;

    [SerializeField]
    [HideInInspector]
    public BBParameter<List<CardLink>> m_cardsPeeked = new BBParameter<List<CardLink>>();

    [SerializeField]
    [HideInInspector]
    public BBParameter<CardContainer> m_container = new BBParameter<CardContainer>();

    [SerializeField]
    [HideInInspector]
    public StringLink m_overridePromptText = new StringLink();

    /// <summary>
    /// UI source and per-step state, set during OnExecute and PeekNext.
    /// </summary>
    private CardChoice m_cardChoice = null;

    private List<Card> m_peekCard = null;

    private int m_index = 0;

    private StringLibrary StringLibrary
    {
        get
        {
            // Prefers the owning graph's string library, else the UI manager's.
            IStringLibraryOwner stringlibraryOwner = ownerSystem as IStringLibraryOwner;
            if (stringlibraryOwner != null)
            {
                return stringlibraryOwner.StringLibrary;
            }

            return UIManager.StringLibrary;
        }
    }
    
    protected override string info
    {
        get
        {
            string cardString = "<b>?</b>";
            if (m_cards != null)
            {
                cardString = m_cards.ToString();
            }

            string modeString = string.Empty;
            if (m_sendToTarget && m_container != null)
            {
                modeString =  "\nthen send to " + m_mode;
            }

            return string.Format("Peek at {0}{1}", cardString, modeString);
        }
    }

    protected override void OnExecute()
    {
        // Reset on every run, since the same task instance can execute again.
        m_index = 0;
        m_cardChoice = UI3D.Instance.CardChoice;
        
        if (m_cards.value != null && m_cards.value.Count > 0)
        {
            PeekNext();
        }
        else
        {
            // Only this empty-input path clears the peeked list; normal runs add to it.
            m_cardsPeeked.value.Clear();
            EndAction();
        }
    }

    private void PeekNext()
    {
        GlobalStrings globalStrings = GlobalStrings.Instance;
        StringLink title = null;
        StringLink text = null;
        StringLink otherText = null;
        // Without sending, the title and button text stay null unless the override prompt applies.
        if (m_sendToTarget)
        {
            switch (m_mode)
            {
                case PeekMode.Top:
                {
                    title = globalStrings.PeekTop;
                    text = globalStrings.Top;
                    break;
                }

                case PeekMode.Bottom:
                {
                    title = globalStrings.PeekBottom;
                    text = globalStrings.Bottom;
                    break;
                }

                case PeekMode.TopOrBottom:
                {
                    title = globalStrings.PeekChoice;
                    // In TopOrBottom, continue means Bottom and cancel means Top, matching
                    // HandlePeek(true) as bottom.
                    text = globalStrings.Bottom;
                    otherText = globalStrings.Top;
                    break;
                }

                default:
                {
                    throw new NotSupportedException();
                }
            }
        }

        // The override prompt replaces the title in every mode.
        if (m_overridePromptText != null && m_overridePromptText.HasKey)
        {
            title = m_overridePromptText;
        }

        m_peekCard = new List<Card>()
        {
            m_cards.value[m_index].Resolve()
        };

        // A cancel button exists only in TopOrBottom mode. Elsewhere continue is the single way
        // forward.
        CardChoice.ChoiceData data = new CardChoice.ChoiceData
        {
            text = title,
            cards = m_peekCard,
            continueAction = OnCardChoiceContinue,
            continueText = text,
            cancelAction = m_sendToTarget && m_mode == PeekMode.TopOrBottom ? OnCardChoiceCancel : (Action<UISelectable>)null,
            cancelText = otherText,
            hideSelection = true,
            contextStringLibrary = StringLibrary
        };

        m_cardChoice.SetupChoice(data);
    }

    private void OnCardChoiceContinue(UISelectable a_selectable)
    {
        HandlePeek(true);
    }

    private void OnCardChoiceCancel(UISelectable a_selectable)
    {
        HandlePeek(false);
    }

    /// <summary>
    /// isBottom is true from the continue button and false from cancel.
    /// </summary>
    private void HandlePeek(bool isBottom)
    {
        for (int i = 0; i < m_peekCard.Count; i++)
        {
            // LinksTo comparison keeps a card from being recorded twice.
            if (!m_cardsPeeked.value.Any((c) => c.LinksTo(m_peekCard[i])))
            {
                m_cardsPeeked.value.Add(new CardLink(m_peekCard[i]));
            }
        }

        if (m_sendToTarget)
        {
            // Top is the end of the card list and bottom is index 0. For a five-card container,
            // Top inserts at 5 and Bottom at 0.
            int index = 0;
            switch (m_mode)
            {
                case PeekMode.Top:
                {
                    index = m_container.value.Cards.Count;
                    break;
                }

                case PeekMode.Bottom:
                {
                    index = 0;
                    break;
                }

                case PeekMode.TopOrBottom:
                {
                    index = isBottom ? 0 : m_container.value.Cards.Count;
                    break;
                }

                default:
                {
                    throw new NotSupportedException();
                }
            }

            
            for (int i = 0; i < m_peekCard.Count; i++)
            {
                Card.Deal(m_peekCard[i], m_container.value, index);
            }
        }
        else
        {
            for (int i = 0; i < m_peekCard.Count; i++)
            {
                // Without a target container, each card is sent back via Back.
                m_peekCard[i].Back();
            }
        }

        // Whatever cards the choice still holds when it ends are discarded as one batch.
        List<Card> choices = m_cardChoice.EndChoice();
        Card.Discard(new CardBatchDeal.Data
        {
            Cards = choices
        });

        UISelectableGroup selectableGroup = m_cardChoice.SelectableGroup;
        UISelection.UnlockGroup(selectableGroup);
        UISelection.BlockSelection(selectableGroup);

        // The next card is peeked from within this callback, so the loop advances only as the
        // player answers.
        m_index += 1;
        if (m_index < m_cards.value.Count)
        {
            PeekNext();
        }
        else
        {
            EndPeeking();
        }
    }

    private void EndPeeking()
    {
        m_peekCard = null;
        // When m_clearList is set, the source list is consumed and is empty for later tasks.
        if (m_clearList)
        {
            m_cards.value.Clear();
        }

        // Undoes the darkened strip before the action ends.
        UI3D.Instance.DarkenStrip(false);
        EndAction();
    }

    IEnumerable<Keyword> IKeywordOwner.Keywords
    {
        get
        {
            yield return Keyword.Peek;
        }
    }
}
