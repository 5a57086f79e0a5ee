/*
 * Runs the attract screen's start button and the hand-off into the game. ShowButton brings the
 * button in, wires its select action to OnClick and moves UI selection onto this object's group. A
 * click starts DoOnClick, which deals the attract cards into the starting deck, plays the dealer
 * animation, the start voice line and this screen's music, and waits for the deal to finish. It
 * then removes those cards from the attract controller, hides both panels, removes the attract
 * camera and switches to the challenge map state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttractScreen : MonoBehaviour
{
    [SerializeField]
    private AttractCardContainerController m_cardController = null;

    [SerializeField]
    private Transition m_topPanelTransition = null;
    [SerializeField]
    private Transition m_bottomPanelTransition = null;
    [SerializeField]
    private Transition m_buttonTransition = null;

    [SerializeField]
    private UISelectable m_selectable = null;

    [SerializeField]
    private SoundSet m_music = null;

    public UISelectable Selectable
    {
        get { return m_selectable; }
    }

    private UISelectableGroup SelectableGroup
    {
        get { return GetComponent<UISelectableGroup>(); }
    }

    private Menu Menu
    {
        get { return ObjectUtils.GetParent<Menu>(transform); }
    }

    public void ShowButton()
    {
        m_buttonTransition.SetAutoShow(0.5f, false);

        m_selectable.SelectAction = (s) => OnClick();

        m_selectable.IsSelectable = true;
        // The group is unlocked first so TrySetGroup can take it, and it is locked only when that
        // succeeds, which keeps input on this button.
        UISelection.UnlockGroup(SelectableGroup);
        if (UISelection.TrySetGroup(SelectableGroup, false))
        {
            UISelection.LockGroup(SelectableGroup);
        }
    }

    private void OnClick()
    {
        StartCoroutine(DoOnClick());
    }

    private IEnumerator DoOnClick()
    {
        // Turning selection off and clearing hover before anything else stops a second click from
        // starting another coroutine while the deal runs.
        m_selectable.IsSelectable = false;
        UISelection.TryClearHover(m_selectable);
        UISelection.UnlockGroup(m_selectable);

        CardContainer starterDeck = DeckManager.Instance.StartingDeck;
        // Wooo literally matching UI
        starterDeck.Layout.LayoutModel.SetFakeCardCount(m_cardController.Container.Layout.LayoutModel.FakeCardCount, starterDeck.Cards);
        m_cardController.Container.Layout.LayoutModel.SetFakeCardCount(0, m_cardController.Cards);

        // The card list is copied so the RemoveCard loop below walks a fixed list and not the
        // container's own.
        List<Card> cards = new List<Card>(m_cardController.Container.Cards);

        CardBatchDeal.Data cardBatchDealData = new CardBatchDeal.Data()
        {
            Cards = cards,
            ToContainer = starterDeck,
            MaxTotalDuration = 2f,
            Direction = CardBatchDeal.Direction.BackToFront
        };

        CardBatchDeal dealer = Card.Deal(cardBatchDealData);

        m_buttonTransition.SetAutoHide(true);
        m_selectable.SelectAction = null;

        Dealer.Instance.PlayAnimation(Dealer.Animation.CardsToTable);

        Voice.Instance.PostTrigger(Voice.Trigger.Start);

        MusicManager.Instance.Replace(m_music);

        // Polling starts only after 0.4 s, then checks dealer.Done once per frame, so this wait
        // always lasts at least 0.4 s.
        yield return new WaitForSeconds(0.4f);
        while (!dealer.Done)
        {
            yield return null;
        }

        for (int i = 0; i < cards.Count; ++i)
        {
            m_cardController.RemoveCard(cards[i]);
        }

        m_topPanelTransition.SetAutoHide(false);
        m_bottomPanelTransition.SetAutoHide(false);

        // The 0.25 s pause gives the panel hides a head start before the camera goes and the game
        // state changes.
        yield return new WaitForSeconds(0.25f);

        // Hide camera
        CardCamera.Instance.Remove(CardCamera.Instance.AttractCamera);
        Game.Instance.SetActiveGameState<GameState_ChallengeMap>();
    }
}
