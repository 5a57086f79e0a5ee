/*
 * Handles the deck builder state where the player picks a mode. Its transition in runs as a
 * coroutine that shows newly unlocked modes, may update the challenge's look, and then waits for
 * the select-mode menu to appear before it completes. OnEnter sets up the nav bar's start and
 * recommend buttons and moves selection into the mode group. TransitionOut undoes that setup.
 * Pressing start moves to the start-game state only when every deck is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckBuilderState_SelectMode : DeckBuilderState
{
    [SerializeField] private Transition m_challengeDescriptionTransition;
    [SerializeField] private Dialogue m_insufficientCardsDialoguePrefab;

    [SerializeField] private StringLink m_startButtonText;
    [SerializeField] private StringLink m_recommendButtonText;

    protected override void TransitionIn()
    {
        // base.TransitionIn is not called here. OnSelectModeMenuTransitionComplete calls it later,
        // so the transition only completes after the reveal and the menu show have finished.
        StartCoroutine(DoOnTransitionIn());
    }

    private IEnumerator DoOnTransitionIn()
    {
        // Reveal newly unlocked modes
        if (DeckBuilder.HasNewModes)
        {
            // Modes are shown in turn, each with a one-second pause, and the list is cleared
            // afterwards. For example, two new modes take 1 + 1 seconds, plus the half second at
            // the end.
            List<DeckBuilderMode> modes = DeckBuilder.NewModes;

            for (int i = 0; i < modes.Count; ++i)
            {
                DeckBuilderMode mode = modes[i];
                mode.gameObject.SetActive(true);
                mode.Deck.TweenToPosition();

                Voice.Instance.PostTrigger(Voice.Trigger.DeckBuilderNewMode, mode);

                yield return new WaitForSeconds(1);
            }

            yield return new WaitForSeconds(0.5f);
            modes.Clear();
        }

        // Update challenge appearance
        if (Challenge.Instance.Card.Rarity != DeckBuilder.LastLastChallengeRarity &&
            Challenge.Instance.Card.Rarity == CardRarity.Common)
        {
            // This branch only runs when the current challenge card is Common and its rarity
            // differs from LastLastChallengeRarity. The appearance update comes after a
            // half-second wait.
            yield return new WaitForSeconds(0.5f);
            DeckBuilder.UpdateChallengeAppearance();
        }

        // Prepare the challenge selection menu
        MenuManager menuManager = MenuManager.Instance;
        Menu menu = menuManager.DeckBuilderSelectModeMenu;

        // If the menu is not yet the current one on its priority stack, the handler is subscribed
        // so it runs once the menu has finished showing. Otherwise it is called directly with
        // true, so the base transition still completes.
        if (menuManager.GetStack(menu.Priority).CurrentMenu() != menu)
        {
            menu.OnTransitionsComplete += OnSelectModeMenuTransitionComplete;
        }
        else
        {
            OnSelectModeMenuTransitionComplete(menu, true);
        }
    }

    protected override void OnEnter()
    {
        // HUD step for current player decks
        UI2D.Instance.HighlightNavBarElement(NavBarControl.NavElementTag.navbar_dbstart, DeckBuilder.AllDecksReady);

        // HUD step for start button
        var navBar = UI2D.Instance.PrimaryNavBar;

        // The F3 start button checks readiness each time it is pressed, not only when the state is
        // entered.
        NavBarButton.Data startData = new NavBarButton.Data()
        {
            Action = (s) => { TryStartGame(); },
            Text = m_startButtonText,
            Element = NavBarControl.NavElementTag.navbar_dbstart,
        };

        navBar.SetF3Button(startData);

        // The F2 recommend button is only added when at least one mode is visible.
        if (DeckBuilder.VisibleModes.Count > 0)
        {
            NavBarButton.Data recommendData = new NavBarButton.Data()
            {
                Action = (s) => { DeckBuilder.PromptRecommendedDeck(); },
                Text = m_recommendButtonText,
            };

            navBar.SetF2Button(recommendData);
        }

        // HUD step for mode selection
        UISelectableGroup modeGroup = DeckBuilder.ModeSelectableGroup;
        // The mode group is unlocked only for the TrySetGroup call and is locked again right after
        // it.
        UISelection.UnlockGroup(modeGroup);
        UISelection.TrySetGroup(modeGroup, false);
        UISelection.LockGroup(modeGroup);

        // Hint step for challenge description
        m_challengeDescriptionTransition.SetAutoShow();

        // The base OnEnter runs last, after all the HUD setup is done.
        base.OnEnter();
    }

    protected override void TransitionOut()
    {
        // Reverses what OnEnter set up: the highlight is turned off, both buttons are cleared and
        // selection in the mode group is blocked.
        UI2D.Instance.HighlightNavBarElement(NavBarControl.NavElementTag.navbar_dbstart, false);

        var navBar = UI2D.Instance.PrimaryNavBar;
        navBar.ClearF3Button();
        navBar.ClearF2Button();

        UISelection.BlockSelection(DeckBuilder.ModeSelectableGroup);

        base.TransitionOut();
    }

    private void TryStartGame()
    {
        // If the decks are not ready, a dialogue is shown and the machine stays in this state.
        if (!DeckBuilder.AllDecksReady)
        {
            Dialogue.Show(m_insufficientCardsDialoguePrefab);
            return;
        }

        DeckBuilder.SetActiveState<DeckBuilderState_StartGame>();
    }

    private void OnSelectModeMenuTransitionComplete(Menu a_menu, bool a_isShowing)
    {
        // Hide completions are ignored. On the first show the handler unsubscribes, so later menu
        // transitions do not run base.TransitionIn again.
        if (a_isShowing == true)
        {
            a_menu.OnTransitionsComplete -= OnSelectModeMenuTransitionComplete;
            base.TransitionIn();
        }
    }
}
