/*
 * Drives the challenge map screen. OnEnter clears cached challenge sets, initialises the map menu
 * UI and starts Startup, which sets the music, subscribes to the deckbuilder-return event, builds
 * the map state, pushes the unlock menu, blends to the challenge map camera and swaps in the
 * challenge map menu. When the profile holds a last challenge result, the map is first drawn as if
 * that result's first completion had not happened, and an unlock sequence then animates the
 * change. After that, pending addons are shown, and either the token unlock state is activated or
 * selection is handed to the challenge grid. OnExit undoes the menu, the subscription and the
 * camera.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Fentera.Data;

public class GameState_ChallengeMap : GameState
{
    /// <summary>
    /// Static and shared. OnExit resets it to true every time, so setting it to false skips camera
    /// removal for one exit only.
    /// </summary>
    public static bool RemoveCameraOnExit = true;
    
    [SerializeField]
    private Menu m_challengeMapMenu;

    [SerializeField]
    private Menu m_unlockMenu;
    
    [SerializeField]
    private UIChallengeMapMenu m_challengeMapMenuUI;
    
    [SerializeField]
    private UIChallengeNav m_challengeNav;
    
    [SerializeField]
    private SoundSet m_music;
    
    protected override void OnEnter()
    {
        ChallengeManager.Instance.ClearChallengeSetCaches();
        m_challengeMapMenuUI.Init();
        StartCoroutine(Startup());
    }
    
    protected override void OnExit()
    {
        // Pops the Primary stack priority, where the challenge map menu was pushed.
        MenuManager.Instance.Pop(MenuManager.StackPriority.Primary);
        
        ChallengeMap challengeMap = ChallengeMap.Instance;                
        // Matches the += in Startup, so entering the state again does not stack duplicate
        // handlers.
        challengeMap.OnReturnFromDeckbuilder -= SelectChallengeMenu;
        challengeMap.SelectableGroup.enabled = false;

        if (RemoveCameraOnExit)
        {
            CardCamera.Instance.Remove(CardCamera.Instance.ChallengeMapCamera);
        }
        // always default to removing camera on exit, unless explicitly overridden
        RemoveCameraOnExit = true;
    }

    IEnumerator Startup()
    {
        DeckBuilder.Instance.gameObject.SetActive(true);

        MusicManager.Instance.Replace(m_music);

        ChallengeMap challengeMap = ChallengeMap.Instance;
        UISelection.BlockSelection(challengeMap.SelectableGroup);    

        // Only subscribe to this if we've entered via a challenge run
        challengeMap.OnReturnFromDeckbuilder += SelectChallengeMenu;

        challengeMap.ResetChallengeMap();

        m_challengeMapMenuUI.DisplayCurrentSection();

        ProfileData profile = ProfileManager.Instance.Profile;
        ChallengeSet set = ChallengeManager.Instance.ChallengeSet;

        List<ChallengeData> challenges = new List<ChallengeData>();

        // if there are last results, treat as this profile has never attempted these challenges.
        // This is so we don't actually unlock anything new in the challengemap before animating.
        if (profile.LastChallengeResult != null) {
            // Each entry is rebuilt with new ChallengeData and added to a separate list. Only the
            // entry whose id matches the last result and whose TimesCompleted is exactly 1 is
            // reset to 0. A first completion therefore shows as not done yet, while a challenge at
            // 2 completions keeps 2.
            for (int i = 0; i < profile.ChallengeData.Count; i++) {
                ChallengeData challenge = new ChallengeData(profile.ChallengeData[i]);
                if (challenge.TimesCompleted == 1 && challenge.Id == profile.LastChallengeResult.ChallengeId) {
                    challenge.TimesCompleted = 0;
                }
                challenges.Add(challenge);
            }
        }
        else 
        {
            // Without a last result, the profile's own list is used as it stands.
            challenges = profile.ChallengeData;
        }

        // These tiers come from the adjusted list, so they describe the map before the last
        // result.
        ChallengeTier highestAvailable = set.GetHighestAvailableTier(challenges);
        ChallengeTier nextLocked = set.GetNextLockedTier(challenges);

        challengeMap.UpdateState(challenges, null, highestAvailable, nextLocked);

        // show unlock menu
        CardCamera cardCamera = CardCamera.Instance;

        cardCamera.Add(cardCamera.ChallengeMapCamera);

        MenuManager menu = MenuManager.Instance;
        while (!menu.Push(m_unlockMenu))
        {      
            yield return null;
        }

        yield return StartCoroutine(cardCamera.WaitForBlend());

        if (!Dealer.Instance.gameObject.activeSelf) {
            Dealer.Instance.gameObject.SetActive(true);
            Dealer.Instance.PlayAnimation(Dealer.Animation.Idle);
        }

        Voice.Instance.PostTrigger(Voice.Trigger.ChallengeMap);

        ApprenticeModeHelper.PromptForApprenticeMode();

        m_challengeMapMenuUI.SetPrevRun(profile.LastChallengeResult);

        ChallengeMap.StateData data = null;

        // play the swatch unlock animation
        if (profile.LastChallengeResult != null) {

            // The real next locked tier is recomputed from the unadjusted profile data, while
            // highestAvailable keeps its value from before the result.
            ChallengeTier nextLockedTier = set.GetNextLockedTier(profile.ChallengeData);
            data = challengeMap.UpdateState(profile.ChallengeData, profile.LastChallengeResult, highestAvailable, nextLockedTier);

            // When the last result did not change the next locked tier, the sequence is given no
            // next locked tier.
            if (data.NextLockedTier == nextLocked)
                data.NextLockedTier = null;

            challengeMap.UnlockSequence.Prepare(profile.LastChallengeResult, data);

        }
        
        // Swaps the unlock menu for the challenge map menu, then waits until the menu transition
        // ends before starting the sequence.
        while (!menu.PopAndPush(m_challengeMapMenu))
        {      
            yield return null;
        }
        
        while (MenuManager.Instance.IsTransitioning)
        {
            yield return null;
        }

        // data is non-null only when a last result existed, so only then does the unlock animation
        // run.
        if (data != null)
        {
            challengeMap.UnlockSequence.StartSequence(true, OnUnlockSequenceComplete);
        }
        else
        {               
            OnUnlockSequenceComplete();
        }
    }

    void OnUnlockSequenceComplete()
    {
        // Clearing the result means the next entry skips the replay and uses the profile data
        // directly.
        ProfileManager.Instance.Profile.LastChallengeResult = null;

        // When DisplayPendingNewAddons returns false, the callback is run straight away.
        // SelectChallengeMenu then checks for pending addons a second time before continuing.
        if (!AddonManager.Instance.DisplayPendingNewAddons(SelectChallengeMenu))
        {
            SelectChallengeMenu();
        }
    }

    /// <summary>
    /// Also runs when the challenge map raises OnReturnFromDeckbuilder.
    /// </summary>
    void SelectChallengeMenu()
    {
        if (!AddonManager.Instance.DisplayPendingNewAddons(DoSelectChallengeMenu))
        {
            DoSelectChallengeMenu();
        }
    }

    void DoSelectChallengeMenu()
    {
        // When ApplyNewAddons returns true, the game switches to GameState_TokenUnlock and the map
        // selection is left unset.
        if (AddonManager.Instance.ApplyNewAddons())
        {
            Game.Instance.SetActiveGameState<GameState_TokenUnlock>();
        }
        else
        {
            ChallengeMap challengeMap = ChallengeMap.Instance;
            m_challengeNav.RefreshGrid();
            m_challengeMapMenuUI.SelectableGroup.enabled = true;
            m_challengeMapMenuUI.UpdateValidSelection();
            
            // The menu group is unlocked and cleared, selection moves to the challenge grid, and
            // then the menu group is locked again.
            UISelection.UnlockGroup(m_challengeMapMenuUI.SelectableGroup);
            UISelection.TryClearGroup(m_challengeMapMenuUI.SelectableGroup);
            UISelection.TrySetGroup(m_challengeNav.SelectableGroup, false);
            UISelection.LockGroup(m_challengeMapMenuUI.SelectableGroup, m_challengeMapMenuUI.SelectableGroup);

            m_challengeMapMenuUI.HighlightCurrentSection();
        }
    }
}
