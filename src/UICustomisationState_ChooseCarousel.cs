/*
 * Runs the card-picking step for the active slot. Transition in subscribes to carousel events and
 * slides the slot group from the confirm position to the choose position. Entering then deals that
 * slot's cards into the carousel and hands input to it. Hovering a front card updates the
 * character preview and, for a newly hovered card that can have colour, shows its sub-cards.
 * Selecting deals that card to its type's slot and sends the remaining carousel cards after it. It
 * copies the card's colour to its siblings and returns to the summary. Transition out unsubscribes
 * and slides the group back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICustomisationState_ChooseCarousel : UICustomisationState
{
    public static CustomisationCard.CustomisationType[] CUSTOMISATION_ORDER =
    {
        CustomisationCard.CustomisationType.Gender,
        CustomisationCard.CustomisationType.Origin,
        CustomisationCard.CustomisationType.Style,
        CustomisationCard.CustomisationType.Sigil,
        CustomisationCard.CustomisationType.Colour,
        CustomisationCard.CustomisationType.Warpaint
    };

    [SerializeField]
    private CarouselBrowser m_carouselBrowser;
    [SerializeField]
    private Vector3 m_choosePosition;
    [SerializeField]
    private Vector3 m_confirmPosition;
    [SerializeField]
    private Dialogue m_confirmationPopup;

    /// <summary>
    /// Card most recently hovered or selected; OnCardChosen sets it to null when done, and a null
    /// here makes OnCardChosen send every carousel card back to the active slot.
    /// </summary>
    private CustomisationCard m_lastZoomedCard;
    private List<Card> m_subCards = new List<Card>();
    /// <summary>
    /// Kept so a new hover can stop an earlier sub-card display before starting its own.
    /// </summary>
    private Coroutine m_displaySubCardCoroutine;

    protected override void TransitionIn()
    {
        AttachEvents();

        // Snapping to the confirm position first makes the slide always start from the same place,
        // wherever an earlier tween left the group.
        UICustomisation.SelectableGroup.transform.localPosition = m_confirmPosition;

        Go.to(UICustomisation.SelectableGroup.transform, 0.5f, new GoTweenConfig()
            .localPosition(m_choosePosition)
            .setEaseType(GoEaseType.CircOut)
        );

        base.TransitionIn();
    }

    protected override void OnEnter()
    {
        BeginCustomisation();
    }

    protected override void TransitionOut()
    {
        DetatchEvents();

        Go.to(UICustomisation.SelectableGroup.transform, 0.5f, new GoTweenConfig()
            .localPosition(m_confirmPosition)
            .setEaseType(GoEaseType.CircOut)
        );

        base.TransitionOut();
    }

    private void Back()
    {
        UICustomisation.SetActiveState<UICustomisationState_Summary>();
    }

    private void AttachEvents()
    {
        m_carouselBrowser.OnFrontCardSelectedEvent += OnFrontCardSelected;
        m_carouselBrowser.OnFrontCardHoveredEvent += OnFrontCardHovered;
    }

    private void DetatchEvents()
    {
        m_carouselBrowser.OnFrontCardSelectedEvent -= OnFrontCardSelected;
        m_carouselBrowser.OnFrontCardHoveredEvent -= OnFrontCardHovered;
    }

    private void BeginCustomisation()
    {
        m_carouselBrowser.ResetBrowser();

        NextChoice();
    }

    private void NextChoice()
    {
        var customisation = UICustomisation.ActiveSlot.CardType;
        // The slot chosen in the summary decides which type of cards is dealt.
        var cards = UICustomisation.GetCards(customisation, true);

        StartCoroutine(DealCards(UICustomisation.ActiveSlot, cards));
    }

    private void FinalChoice()
    {
        UIManager.Instance.TriggerEffect("customisation_zoom");
    }

    private IEnumerator DealCards(UICustomisationSlot a_fromSlot, List<Card> cards)
    {
        m_carouselBrowser.ResetBrowser();

        CardBatchDeal.Data data = new CardBatchDeal.Data
        {
            Cards = cards,
            ToContainer = m_carouselBrowser.Container
        };

        Card.Deal(data);

        // Input is attached only after both the carousel and the source slot have finished moving
        // cards, so nothing can be picked while it is still moving.
        yield return StartCoroutine(m_carouselBrowser.Container.WaitForCardTransitions());

        yield return StartCoroutine(a_fromSlot.Container.WaitForCardTransitions());

        m_carouselBrowser.AttachInput();

        UISelectableGroup selectableGroup = m_carouselBrowser.Container.SelectableGroup;
        selectableGroup.TitleContextText = a_fromSlot.PromptText;

        // Relies on the deal having put at least one card in the carousel; with an empty card
        // list, Cards[0] throws.
        selectableGroup.DefaultSelectable = m_carouselBrowser.Container.Cards[0].Selectable;
        // Unlocking first lets TrySetGroup take the group; it is locked again only when that call
        // succeeds.
        UISelection.UnlockGroup(selectableGroup);

        if (UISelection.TrySetGroup(selectableGroup))
        {
            UISelection.LockGroup(selectableGroup);
        }

        yield return StartCoroutine(WaitForZoomChoices());
    }

    private IEnumerator WaitForZoomChoices()
    {
        // Waits until both the zoom container and the carousel are empty, then pauses a further
        // 0.3 seconds.
        while (UI3D.Instance.CardZoom.Container.Cards.Count > 0 || m_carouselBrowser.Container.Cards.Count > 0)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.3f);
    }

    private void OnFrontCardHovered(Card a_card, bool a_isOver)
    {
        if (a_isOver)
        {
            bool animated = true;
            // Matching is by CardData.Id, so hovering a card with the same Id again keeps the
            // current sub-carousel and skips rebuilding it.
            if (m_lastZoomedCard != null && m_lastZoomedCard.CardData.Id == a_card.CardData.Id)
            {
                animated = false;
            }

            m_lastZoomedCard = a_card as CustomisationCard;
            // The preview updates on every hover, including the non-animated case.
            UpdateCharacter();

            if (animated)
            {
                m_carouselBrowser.ClearSubCarousel();
                if (m_subCards != null) m_subCards.Clear();
                // Stopping the previous display keeps two coroutines from writing to the
                // sub-carousel after quick hover changes.
                if (m_displaySubCardCoroutine != null) StopCoroutine(m_displaySubCardCoroutine);
                m_displaySubCardCoroutine = StartCoroutine(DisplaySubCards());
            }
        }
    }

    private IEnumerator DisplaySubCards()
    {
        //wait for the card to settle a bit
        yield return StartCoroutine(m_carouselBrowser.Container.WaitForCardTransitions());

        // Checked again after the wait, because a selection may have set the field to null in the
        // meantime.
        if (m_lastZoomedCard != null && m_lastZoomedCard.CanHaveColour)
        {
            m_subCards = UICustomisation.GetSubCards(m_lastZoomedCard);
            // When GetSubCards returns null, the sub-carousel stays cleared.
            if (m_subCards != null)
            {
                m_carouselBrowser.SetSubCarousel(m_subCards);
            }
        }
    }

    private void OnFrontCardSelected(Card a_card)
    {
        UIManager.Instance.TriggerEffect("customisation_select");

        m_lastZoomedCard = a_card as CustomisationCard;
        StartCoroutine(OnCardChosen());
    }

    private void GoBack(UISelectable a_selectable)
    {
        UIManager.Instance.TriggerEffect("customisation_back");

        m_lastZoomedCard = null;
        StartCoroutine(OnCardChosen());
    }

    private IEnumerator OnCardChosen()
    {
        if (m_lastZoomedCard != null)
        {
            // Blocks the picked card and the carousel group and detaches input so no second pick
            // starts during the deal.
            UISelection.BlockSelection(m_lastZoomedCard.Selectable);
        }
        UISelection.BlockSelection(m_carouselBrowser.Container.SelectableGroup);
        m_carouselBrowser.DetachInput();

        // A picked card goes to the slot for its own Type, which need not be the active slot; with
        // no picked card, every card returns to the active slot.
        CardContainer chosenContainer = m_lastZoomedCard != null ? UICustomisation.GetSlot(m_lastZoomedCard.Type).Container : UICustomisation.ActiveSlot.Container;

        if (m_lastZoomedCard != null)
        {
            Card.DealData localData = new Card.DealData()
            {
                Card = m_lastZoomedCard,
                ToContainer = chosenContainer,
                Index = 0
            };

            Card.Deal(localData);
        }

        // The container's list is copied so the deal works on a snapshot rather than the list it
        // empties. Duration and Interval of 0 move the cards at once.
        CardBatchDeal.Data data = new CardBatchDeal.Data
        {
            Cards = new List<Card>(m_carouselBrowser.Container.Cards),
            ToContainer = chosenContainer,
            Duration = 0f,
            Interval = 0f
        };

        Card.Deal(data);

        m_carouselBrowser.ClearSubCarousel();

        if (m_lastZoomedCard != null && m_lastZoomedCard.CanHaveColour)
        {
            // The other cards of the picked type take its colour index, so they show the chosen
            // colour the next time they are dealt.
            UICustomisation.RefreshFromSlot(m_lastZoomedCard.Type);

            List<Card> refeshedCollection = UICustomisation.GetCards(m_lastZoomedCard.Type, false);
            foreach (var c in refeshedCollection)
            {
                CustomisationCard customCard = c as CustomisationCard;
                if (customCard != null && customCard != m_lastZoomedCard)
                {
                    customCard.DisplayColourIndex = m_lastZoomedCard.DisplayColourIndex;
                }
            }
        }

        // Cleared so the next hover counts as new and rebuilds the sub-carousel.
        m_lastZoomedCard = null;

        // Waits one frame before switching back to the summary.
        yield return null;

        Back();
    }

    /// <summary>
    /// Turns the hovered card into a value for its type: Gender and Origin use the enum's int,
    /// Style and Warpaint use GenderStyleIndex, and Sigil and Colour use CustomisationIndex. For
    /// Style or Warpaint with a DisplayColourIndex other than -1, the colour also goes to the other
    /// carousel cards and to HairColour or WarpaintColour. Example: a Style card with
    /// GenderStyleIndex 2 and DisplayColourIndex 4 sets HairColour to 4 and Style to 2, then
    /// refreshes the preview.
    /// </summary>
    private void UpdateCharacter()
    {
        // Every case that does not throw replaces this -1.
        int customisationIndex = -1;

        switch (m_lastZoomedCard.Type)
        {
            case CustomisationCard.CustomisationType.Gender:
                customisationIndex = (int)m_lastZoomedCard.Gender;
                break;
            case CustomisationCard.CustomisationType.Origin:
                customisationIndex = (int)m_lastZoomedCard.Ethnicity;
                break;
            case CustomisationCard.CustomisationType.Style:
                customisationIndex = m_lastZoomedCard.GenderStyleIndex;
                if (m_lastZoomedCard.DisplayColourIndex != -1)
                {
                    foreach (var make in m_carouselBrowser.Container.Cards)
                    {
                        CustomisationCard makeCard = make as CustomisationCard;
                        if (makeCard != null && makeCard != m_lastZoomedCard)
                        {
                            makeCard.DisplayColourIndex = m_lastZoomedCard.DisplayColourIndex;
                        }
                    }
                    UICustomisation.TargetValues.SetValue(CustomisationCard.CustomisationType.HairColour, m_lastZoomedCard.DisplayColourIndex);
                }
                break;
            case CustomisationCard.CustomisationType.Sigil:
            case CustomisationCard.CustomisationType.Colour:
                customisationIndex = m_lastZoomedCard.CustomisationIndex;
                break;
            case CustomisationCard.CustomisationType.Warpaint:
                customisationIndex = m_lastZoomedCard.GenderStyleIndex;
                if (m_lastZoomedCard.DisplayColourIndex != -1)
                {
                    foreach (var make in m_carouselBrowser.Container.Cards)
                    {
                        CustomisationCard makeCard = make as CustomisationCard;
                        if (makeCard != null && makeCard != m_lastZoomedCard)
                        {
                            makeCard.DisplayColourIndex = m_lastZoomedCard.DisplayColourIndex;
                        }
                    }
                    UICustomisation.TargetValues.SetValue(CustomisationCard.CustomisationType.WarpaintColour, m_lastZoomedCard.DisplayColourIndex);
                }
                break;
            default:
                // Any type without a case here, such as HairColour or WarpaintColour, throws.
                throw new Exception("Unhandled customisation card type: " + m_lastZoomedCard.Type);
        }

        UICustomisation.TargetValues.SetValue(m_lastZoomedCard.Type, customisationIndex);
        UICustomisation.UpdateCharacter(false);
    }

    private void DisplayConfirmation(AbstractGoTween a_action)
    {
        // Option 0 confirms and completes customisation. Option 1 closes the dialogue, blocks the
        // carousel group and returns to the summary.
        Dialogue confirmationDialog = Dialogue.Show(m_confirmationPopup);

        confirmationDialog.SetOptionAction(0, () =>
        {
            UIManager.Instance.TriggerEffect("customisation_final_confirm");
            confirmationDialog.Close();
            UICustomisation.TriggerCustomisationComplete();
            return;
        });

        confirmationDialog.SetOptionAction(1, () =>
        {
            confirmationDialog.Close();

            UIManager.Instance.TriggerEffect("customisation_return");
            UIManager.Instance.TriggerEffect("customisation_final_cancel");

            UISelection.BlockSelection(m_carouselBrowser.Container.SelectableGroup);
            Back();
            return;
        });
    }
}
