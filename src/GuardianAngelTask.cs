/*
 * Offers the player a chance to redraw a chance card, but ends at once if the running chance card
 * task reports its reshuffle as consumed. The agent's card is shown in the card zoom with a
 * Continue cancel action, and once the zoom arrives, F3 offers Redraw. Continue deals the card
 * into the card choice container at the chance card index and re-enables selection there. Redraw
 * confirms the zoom, runs m_confirmTask when it is set, then blocks selection, returns the card if
 * needed and calls HideAndShuffle. Both paths reset the card and clear F3, and they end the action
 * only after the container's card transitions finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Guardian Angel")]
[Category("Bespoke")]
public class GuardianAngelTask : ActionTask, ITaskHolder
{
    [SerializeField, HideInInspector]
    public ActionTask m_confirmTask;

    /// <summary>
    /// Yields the single nested confirm task and asserts that it is assigned.
    /// </summary>
    public IEnumerable<Task> Tasks
    {
        get
        {
            UnityEngine.Assertions.Assert.IsNotNull(m_confirmTask, "ConfirmTask");
            yield return m_confirmTask;
        }
    }

    protected override void OnExecute()
    {
        var chanceCardTask = ChanceCardTask.RunningTask;

        if (chanceCardTask.ReShuffleConsumed)
        {
            EndAction();
            return;
        }

        var card = agent.Component as Card;

        card.Flipped = false;

        System.Action<Card> cancelAction = (c) =>
        {
            ResetGuardianAngel(c);
            OnChanceCardZoomContinue(c);
        };

        UI3D.Instance.CardZoom.Zoom(new CardZoom.ZoomData()
        {
            Card = card,
            CancelAction = cancelAction,
            CancelText = UIStrings.Instance.Continue,
            TitleText = UIStrings.Instance.PromptRedraw,
            OnZoomArrived = OnZoomArrived
        });
    }

    private void OnZoomArrived(CardZoom.ZoomData a_zoomData)
    {
        // This local function captures the zoom data so that the F3 lambda below runs the redraw
        // path for this particular zoom.
        void redrawAction(CardZoom.ZoomData z)
        {
            var zoom = UI3D.Instance.CardZoom;
            zoom.SendConfirm(z);
            ResetGuardianAngel(z.Card);
            OnChanceCardZoomCancel(z.Card);
        }

        var navBar = UI2D.Instance.PrimaryNavBar;
        navBar
            .SetF3Button(new NavBarButton.Data
            {
                Action = (s) =>
                {
                    redrawAction(a_zoomData);
                },
                Text = UIStrings.Instance.Redraw
            });
    }

    /// <summary>
    /// Shared by the Continue and Redraw paths: it sets Flipped to false, restores the redraw
    /// prompt as the zoom group's title and removes the F3 Redraw button.
    /// </summary>
    private void ResetGuardianAngel(Card a_card)
    {
        a_card.Flipped = false;

        var zoom = UI3D.Instance.CardZoom;
        zoom.Container.SelectableGroup.TitleContextText = UIStrings.Instance.PromptRedraw;
        UI2D.Instance.PrimaryNavBar.ClearF3Button();
    }

    private void OnChanceCardZoomContinue(Card a_card)
    {
        StartCoroutine(DoChanceCardZoomContinue(a_card));
    }

    private void OnChanceCardZoomCancel(Card a_card)
    {
        if (m_confirmTask != null)
        {
            // The cancel coroutine starts only in the confirm task's completion callback, and that
            // task's status is ignored.
            m_confirmTask.ExecuteAction(agent, (s) =>
            {
                StartCoroutine(DoChanceCardZoomCancel(a_card));
            });
        }
        else
        {
            StartCoroutine(DoChanceCardZoomCancel(a_card));
        }
    }

    private IEnumerator DoChanceCardZoomContinue(Card a_card)
    {
        var chanceCardTask = ChanceCardTask.RunningTask;
        var cardChoice = UI3D.Instance.CardChoice;
        int chanceCardIndex = chanceCardTask.ChanceCardIndex;

        // The card is dealt back at the index recorded by the chance card task.
        Card.Deal(a_card, cardChoice.Container, chanceCardIndex);

        var selectableGroup = cardChoice.SelectableGroup;
        UISelection.UnlockGroup(selectableGroup);
        UISelection.LockGroup(selectableGroup, selectableGroup);

        // Focus goes to this card's own selectable within the container's group, and the hovered
        // object is then locked to that group.
        UISelection.TrySetGroup(cardChoice.Container.SelectableGroup, a_card.Selectable, true);

        UISelection.LockHoveredObject(cardChoice.Container.SelectableGroup);

        yield return StartCoroutine(cardChoice.Container.WaitForCardTransitions());
        EndAction();
    }

    private IEnumerator DoChanceCardZoomCancel(Card a_card)
    {
        var chanceCardTask = ChanceCardTask.RunningTask;
        var cardChoiceContainer = UI3D.Instance.CardChoice.Container;
        int chanceCardIndex = chanceCardTask.ChanceCardIndex;

        UISelection.BlockSelection(cardChoiceContainer.SelectableGroup);

        // The card is dealt only when it sits in another container; a card already in the card
        // choice container is left where it is.
        if (a_card.Container != cardChoiceContainer)
        {
            Card.Deal(a_card, cardChoiceContainer, chanceCardIndex);
        }

        // HideAndShuffle and EndAction wait for the container's card transitions, so the shuffle
        // starts after the card has settled.
        yield return StartCoroutine(cardChoiceContainer.WaitForCardTransitions());
        chanceCardTask.HideAndShuffle();
        EndAction();
    }
}
