/*
 * Runs the attract screen state. On enter it clears the primary menu stack and starts a coroutine
 * that fills the card container with challenge cards up to the layout's limit. It then swaps to
 * the attract camera, starts the dealer animation and music, waits for the camera blend, and
 * retries pushing the attract menu until it is accepted. Dealer animation events pulse the cards,
 * and exit turns the attract camera off again.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameState_Attract : GameState
{
    [SerializeField] Menu m_attractMenu;
    [SerializeField] AttractScreen m_attractScreen;

    [SerializeField] SoundSet m_music;

    [SerializeField] AttractCardContainerController m_cardController;

    /// <summary>
    /// Cleared by the first Startup run, so only that run builds its cards in one frame and posts
    /// the initial voice trigger.
    /// </summary>
    private bool m_isFirstAttract = true;

    protected override void OnEnter()
    {
        MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary);

        StartCoroutine(Startup());
    }

    protected override void OnExit()
    {
        MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary);

        // Startup enables this camera only once the blend has finished, so exit turns it back off.
        CardCamera.Instance.AttractCamera.enabled = false;
    }

    IEnumerator Startup()
    {
        LimitCardContainerLayout layout = m_cardController.Container.Layout as LimitCardContainerLayout;

        int targetCount = layout.Limit;

        List<ChallengeCard> challengeCardPrefabs = ChallengeManager.Instance.ChallengeCardPrefabs.ToList();

        // Counts the challenge prefabs that will not fit as real cards, floored at zero. With 12
        // prefabs and a limit of 8 this gives 4, which goes to SetFakeCardCount; with 5 prefabs it
        // gives 0.
        int deficit = Mathf.Max(0, challengeCardPrefabs.Count - targetCount);

        layout.LayoutModel.SetFakeCardCount(deficit, m_cardController.Container.Cards);

        m_cardController.CardParticleWorld.RespawnAllParticles();

        if (m_isFirstAttract)
        {
            m_isFirstAttract = false;
            // Builds at most targetCount cards, so it stops early when there are fewer prefabs
            // than the limit.
            for (int i = 0; i < challengeCardPrefabs.Count && i < targetCount; i++)
            {
                Card card = Card.Create(challengeCardPrefabs[i], m_cardController.Container);

                card.MotionController.Cancel();

                m_cardController.Add(card);
            }

            Voice.Instance.PostTrigger(Voice.Trigger.Initial);
        }
        else
        {
            // Later entries wait one frame before they start building cards.
            yield return null;

            for (int i = 0; i < challengeCardPrefabs.Count && i < targetCount; i++)
            {
                Card card = null;

                card = Card.Create(challengeCardPrefabs[i], m_cardController.Container);
                card.MotionController.Cancel();

                m_cardController.Add(card);

                // Yields after each even index (0, 2, 4, …), so cards arrive about two per frame.
                if (i % 2 == 0)
                {
                    yield return null;
                }
            }
        }

        DeckManager.Instance.StartingDeck.Clear();

        float duration = -1;

        CardCamera cardCamera = CardCamera.Instance;

        // With the start camera on top, the blend to the attract camera takes 4; in every other
        // case -1 is passed.
        if (cardCamera.TopCamera == cardCamera.StartCamera)
        {
            // only transition to this camera AFTER four seconds
            duration = 4;
        }

        cardCamera.Add(cardCamera.AttractCamera, duration);

        Dealer.Instance.PlayAnimation(
            Dealer.Animation.Attract, OnDealerAttractAnimationEvent);

        MusicManager.Instance.Push(m_music);

        // The attract camera is enabled only after any blend has finished.
        while (cardCamera.IsActiveCameraBlending)
        {
            yield return null;
        }

        cardCamera.AttractCamera.enabled= true;

        // Push reports whether the menu was accepted, so a refused push is retried on each frame
        // until it succeeds, and only then is the button shown.
        while (!MenuManager.Instance.Push(m_attractMenu))
        {
            yield return null;
        }

        m_attractScreen.ShowButton();
    }

    void OnDealerAttractAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
    {
        // Only the "speed" and "size" string parameters cause an effect; any other value is
        // ignored.
        switch (a_animationEvent.stringParameter)
        {
            case "speed":
                m_cardController.PulseSpeed();
                break;

            case "size":
                m_cardController.PulseSize();
                break;
        }
    }

}
