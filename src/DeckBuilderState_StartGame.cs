using System.Collections;
using UnityEngine;

public class DeckBuilderState_StartGame : DeckBuilderState
{
    [SerializeField] private Transition m_challengeDescriptionTransition;

    protected override void TransitionIn()
    {
        UIManager.Instance.TriggerEffect("deckbuilder_startgame");

        StartCoroutine(DoOnTransitionIn());
    }

    /// <summary>
    /// Waits 0.6 s after the start effect, then hides the challenge description. The base
    /// transition-in completes only once that hide transition has finished.
    /// </summary>
    private IEnumerator DoOnTransitionIn()
    {
        yield return new WaitForSeconds(0.6f);

        m_challengeDescriptionTransition.SetAutoHide(false);

        while (m_challengeDescriptionTransition.IsTransitioning)
        {
            yield return null;
        }

        base.TransitionIn();
    }

    protected override void OnEnter()
    {
        DeckBuilder.Close(false);

        // The attempt is counted and saved to the profile before the game state changes.
        Challenge.Instance.Data.TimesAttempted++;
        Challenge.SaveToProfile(Challenge.Instance);

        Analytics.PostChallengeStart();
        Voice.Instance.PostTrigger(Voice.Trigger.ChallengeDeal);

        // Don't reset camera since the effect happens before the game transition - this is just a cleaner way to handle it!
        GameState_ChallengeMap.RemoveCameraOnExit = false;
        // The final challenge is the battle with Kallas, fought from the deck builder.
        if (Challenge.Instance.KallasBossBattle)
        {
            Game.Instance.SetActiveGameState<GameState_BossBattle_In>();
        }
        else
        {
            Game.Instance.SetActiveGameState<GameState_ChallengeSetup>();
        }

        base.OnEnter();
    }
}
