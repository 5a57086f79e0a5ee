/*
 * Runs the campaign intro. Entering the state starts a coroutine that resets the challenge map to
 * the profile's challenge progress, starts the first campaign challenge and silently sets up its
 * dungeon. It then pushes the intro menu, swaps the music, plays the intro and switches to the map
 * state with the intro camera transition. The class also acts as the ITransition handed to the
 * dungeon setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fentera.Data;
using Fentera.EnvironmentalStates;

public class GameState_Intro : GameState, ITransition
{
    [SerializeField]
    private Menu m_introMenu;

    [SerializeField]
    private SoundSet m_music;
    
    protected override void OnEnter()
    {
        StartCoroutine(Startup());
    }

    protected override void OnExit()
    {
        
    }

    private IEnumerator Startup()
    {
        Intro.Instance.Setup();

        CaravanEnvironmentStateManager.SetPendingState(EnvironmentStateCaravanType.Sunrise);

        ChallengeMap challengeMap = ChallengeMap.Instance;
        challengeMap.ResetChallengeMap();

        ChallengeSet challengeSet = ChallengeManager.Instance.ChallengeSet;
        List<ChallengeData> challenges = ProfileManager.Instance.Profile.ChallengeData;
        // Both tier bounds come from the same saved challenge list, so the map reflects the
        // profile's progress.
        challengeMap.UpdateState(challenges, null, challengeSet.GetHighestAvailableTier(challenges), challengeSet.GetNextLockedTier(challenges));

        yield return StartCoroutine(InitialiseFirstMap());

        // Push is retried every frame until the menu manager accepts the menu.
        while (!MenuManager.Instance.Push(m_introMenu))
        {
            yield return null;
        }

        if (m_music != null)
        {
            MusicManager.Instance.Replace(m_music);
        }

        yield return StartCoroutine(Intro.Instance.Play());
        
        // This static is set before the state switch, so it already holds Intro when the map state
        // is entered.
        GameState_Map.MAP_TRANSITION = GameState_Map.MapCameraTransition.Intro;
        Game.Instance.SetActiveGameState<GameState_Map>();
    }

    private IEnumerator InitialiseFirstMap()
    {
        StartFirstChallenge();

        //restock the caravan before the player starts their challenge.
        yield return StartCoroutine(CardTableManager.Instance.SilentDungeonSetup(this));
    }
    
    private void StartFirstChallenge()
    {
        ChallengeCard firstChallenge = ChallengeManager.Instance.FirstCampaignChallengeCard;
        if (firstChallenge == null)
        {
            Debug.LogError("either ChallengeManager has no challenge tiers or the first challenge tier has no challenges in it.");
        }
        ChallengeCard card = Card.Create(firstChallenge, DeckManager.Instance.PlayerChallengeHand, true, null) as ChallengeCard;
        card.CreateChallenge();

        Challenge challenge = Challenge.Instance;

        // Update Data
        challenge.Data.TimesAttempted += 1;
        // The incremented attempt count is written back to the profile straight away.
        Challenge.SaveToProfile(challenge);

        Analytics.PostChallengeStart();

        PlayerDeckUtils.RecommendDeck(ProfileManager.Instance.Profile, challenge.PlayerDeckData, challenge, challenge.Dungeon, Player.Instance.DeckCardSet.Cards, Player.Instance.LoadoutCardSet.Cards); 
        
        GameState_Map.FirstChallengeRun = true;
    }
    
    /// <summary>
    /// Always false, so the intro can never be skipped through this transition.
    /// </summary>
    public bool Skip
    {
        get
        {
            return false;
        }
    }

    public bool CanProceed
    {
        get 
        {
            return true;
        }
    }

    /// <summary>
    /// Polls each frame until a_time seconds of Time.time pass; with a_time 2 and a start of 10, it
    /// ends once Time.time reaches 12.
    /// </summary>
    public IEnumerator WaitForSeconds(float a_time)
    {
        float time = Time.time;
        while (!Skip &&
                (Time.time - time) < a_time)
        {                
            yield return null;
        }
    }
}
