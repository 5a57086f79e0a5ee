/*
 * Runs the end-of-challenge sequence as a game state. Startup fires the completion callback and
 * death voice line, pushes the end-run menu, posts results and scores, stops encounters and
 * returns cards, settles bets, and saves the profile. It then either shows the score screen or
 * finishes directly. The score screen's close handler decides whether the same challenge is
 * replayed, recorded in m_repeatChallenge and m_chosenCompanion, which Startup resets on each
 * entry. Completion runs through DoPostComplete and a table discard whose callback, ResetGame,
 * either rebuilds the player and challenge for challenge setup or returns the challenge card and
 * moves to the start state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fentera;
using Fentera.Data;
using Fentera.Platform;
using UnityEngine;

public class GameState_Post : GameState, IUISelectionObject, IEndRunGameState
{
    [SerializeField]
    private Menu m_defaultMenu;
    [SerializeField]
    private EndRunMenu m_deathWoundsMenu;
    [SerializeField]
    private EndRunMenu m_deathStarvationMenu;
    [SerializeField]
    private EndRunMenu m_forfeitMenu;
    [SerializeField]
    private EndRunMenu m_challengeFailMenu;
    [SerializeField]
    private Transition m_blackBackgroundTransition;
    [SerializeField]
    private Transition m_bleedTransition;
    [SerializeField]
    private MusicSet m_challengeRewardMusic;
    [SerializeField]
    private CardTableDiscard m_cardTableDiscard;

    private Challenge m_challenge;

    private bool m_repeatChallenge;
    private CompanionCard m_chosenCompanion;

    /// <summary>
    /// True when the player has any death type other than None (Forfeit included) or the challenge
    /// status is Fail; ResetGame uses it to skip the win voice line.
    /// </summary>
    private bool Failed
    {
        get
        {
            return (Player.Instance.DeathType != PlayerDeathType.None
                || Challenge.Instance.Status == Challenge.StatusType.Fail);
        }
    }

    protected override void OnEnter()
    {
        Debug.Log("GameState_Post.OnEnter");

        // The whole post-run sequence runs across frames inside this coroutine, so OnEnter returns
        // at once.
        StartCoroutine(Startup());
    }

    protected override void OnExit()
    {
        Debug.Log("GameState_Post.OnExit");

        // Pops every primary-priority menu, which includes the default menu pushed near the end of
        // Startup.
        MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary);
    }

    private IEnumerator Startup()
    {
        Adventure.LastChosenCards.Clear();
        Adventure.CardsToRecirculate.Clear();
        Adventure.LastDealerCardInstances.Clear();

        // Only HandleOnScoresClosed sets these, so they are cleared here to keep a restart choice
        // from an earlier visit out of this one.
        m_repeatChallenge = false;
        m_chosenCompanion = null;

        m_challenge = Challenge.Instance;

        // The delegate is checked for null because invoking a delegate with no subscribers would
        // throw.
        if(ChallengeManager.OnChallengeCompleted != null)
        {
            ChallengeManager.OnChallengeCompleted(m_challenge);
        }

        // Voice trigger
        PlayerDeathType deathType = Player.Instance.DeathType;
        // Combat and Wounds share one trigger; None and any unlisted death type post no voice
        // line.
        switch(deathType)
        {
            case PlayerDeathType.Combat:
            case PlayerDeathType.Wounds:
            {
                Voice.Instance.PostTrigger(Voice.Trigger.DieWounds);
            }   break;

            case PlayerDeathType.Starvation:
            {
                Voice.Instance.PostTrigger(Voice.Trigger.DieStarvation);
            }   break;

            case PlayerDeathType.Forfeit:
            {
                Voice.Instance.PostTrigger(Voice.Trigger.DieForfeit);
            }   break;
        }

        // Get Ready
        UISelection.BlockSelection(this);

        // Show Score
        MenuManager menuManager = MenuManager.Instance;

        // runEnded becomes true only when the end-run manager's current entry is this state
        // itself, while hadMenu is true for any current entry; runEnded later gates the fade-in
        // and hadMenu gates the pauses.
        bool runEnded = false;
        bool hadMenu  = false;

        yield return StartCoroutine(menuManager.EndRunMenuManager.PushEndMenu(this));

        if(menuManager.EndRunMenuManager.Current != null)
        {
            hadMenu = true;

            if(menuManager.EndRunMenuManager.Current == this)
            {
                runEnded = true;
            }
        }

        // Results are posted only after the end menu has finished transitioning.
        while(menuManager.IsTransitioning)
        {
            yield return null;
        }

        // Submit Post
        ApprenticeModeHelper.PostChallengeResult(Player.Instance, m_challenge);

        // Update analytics
        Analytics.PostChallengeResult(m_challenge.Status);

        // Only Success and SuccessToken count as a completion; every other status floats the
        // challenge tokens instead.
        if((m_challenge.Status == Challenge.StatusType.Success) ||
           (m_challenge.Status == Challenge.StatusType.SuccessToken))
        {
           m_challenge.Data.TimesCompleted++;
        }
        else
        {
            TokenManager.Instance.FloatChallengeTokens(false);
        }

        ShardManager.Instance.OnChallengeEnd();

        // Post Score
        if(m_challenge.IsScored && 
           !string.IsNullOrEmpty(Player.Instance.RunScore.ChallengeCard))
        {
            // Only the online upload is skipped for modded slots or apprentice combat; the local
            // run and high score are still saved below.
            if((!ProfileManager.Instance.SaveSlotData.UsesMods)
                && (!Player.Instance.ApprenticeCombat))
            {
                int postedScore = ScoreUtils.CalculateTotal(Player.Instance.RunScore);
                int companionID = Player.Instance.RunScore.CompanionType;
                Debug.Log(Player.Instance.RunScore.ChallengeCard + "_" + companionID);
                
                // The companion-free best is sent only when it equals this run's score, otherwise
                // -1 is sent; e.g. posted 1200 with a computed best of 900 sends -1, while a
                // computed best of 1200 sends 1200. Scores of 0 or less are not uploaded.
                int bestCompanionFreeScore = ScoreUtils.CalculateBestCompanionFreeScore(ProfileManager.Instance.Profile, postedScore);
                if (postedScore > 0)
                {
                    if (bestCompanionFreeScore != postedScore)
                    {
                        bestCompanionFreeScore = -1;
                    }


                    if (!DebugMenu_Cheats.DisablePointUploading)
                    {
                        PlatformLocator.GetCurrentPlatform().SetScore(Player.Instance.RunScore.ChallengeCard, companionID.ToString(), postedScore, bestCompanionFreeScore);
                    }
                }
            }

            ScoreUtils.SaveRun(ProfileManager.Instance.Profile, Player.Instance.RunScore);
            // Save high score if it is greater than previous high score
            ScoreUtils.TrySetHighScore(ProfileManager.Instance.Profile, Player.Instance.RunScore);
        }

        // Update presence
        ProfileManager.Instance.SetCurrentGamePresence();

        // Peek does not remove anything, so this loop ends only as StopBehaviour takes each
        // encounter off EncounterStack.
        while(Encounter.EncounterStack.Count > 0)
        {
            Encounter encounter = Encounter.EncounterStack.Peek();
            encounter.StopBehaviour();
        }

        // Fade Out Encounter
        if(runEnded)
        {
            // The fade overlays are auto-shown only when this state ended the run, but both are
            // auto-hidden below in every case.
            m_blackBackgroundTransition.SetAutoShow();
            m_bleedTransition.SetAutoShow();
        }

        if(hadMenu)
        {
            // Wait a sec
            yield return new WaitForSeconds(2.0f);
        }

        // Hide Encounter
        m_blackBackgroundTransition.SetAutoHide(false);
        m_bleedTransition.SetAutoHide(false);

        // Return Challenge Card
        Card.DealData dealData = new Card.DealData();
        // The challenge card goes to whichever container TokenManager gives for it.
        dealData.Card = m_challenge.Card;
        dealData.ToContainer = TokenManager.Instance.GetContainerForCard(m_challenge.Card);
        Card.Deal(dealData);

        Map.Instance.Complete = false;

        // Return {Spawn, Random, Reward} Cards
        DeckManager deckManager = DeckManager.Instance;
        deckManager.ReturnSpawnerCards(deckManager.EnemyContainer);
        deckManager.ReturnSpawnerCards(deckManager.FriendlyContainer);
        deckManager.HidePlayerHand(false, false);

        // Popping at the default menu's priority before pushing it keeps one copy of it on that
        // level; the end-run stack is cleared afterwards.
        MenuManager.Instance.Pop(m_defaultMenu.Priority);
        MenuManager.Instance.Push(m_defaultMenu);
        MenuManager.Instance.EndRunMenuManager.Clear();

        // Wait a sec
        if (hadMenu)
        {
            yield return new WaitForSeconds(1.0f);
        }

        // Discard/Restore Currency
        yield return StartCoroutine(TokenManager.Instance.LoseBet());
        yield return StartCoroutine(ShardManager.Instance.LoseBet());

        // Both discards start before either is awaited so they animate together; a null batch
        // means there is nothing to wait for.
        CardBatchDeal displayDeal = deckManager.DisplayContainer.DiscardAll();
        CardBatchDeal encounterDeal = deckManager.EncounterContainer.DiscardAll();

        while ((displayDeal != null) && (!displayDeal.Done))
        {
            yield return null;
        }
        while ((encounterDeal != null) && (!encounterDeal.Done))
        {
            yield return null;
        }

        // Payout
        TokenManager tokenManager = TokenManager.Instance;
        // Any current bet is moved to pending before ApplyPendingData so the payout includes it.
        bool hadBet = tokenManager.HasBet;
        if(hadBet)
        {
            tokenManager.BetTokenToPending(tokenManager.CurrentBet);
        }

        // Update the Challenge Result before we try to Payout
        // because the payout might depend on challenge results.
        Fentera.Data.ChallengeResultData challengeResultData = new Fentera.Data.ChallengeResultData(m_challenge.Id);
        // ApplyPendingData fills challengeResultData; it is kept only when it holds a gold token
        // id or a silver token, otherwise LastChallengeResult is stored as null.
        Challenge.SaveToProfile(m_challenge);
        tokenManager.ApplyPendingData(m_challenge, challengeResultData, null);

        if(string.IsNullOrEmpty(challengeResultData.GoldTokenId) && !challengeResultData.SilverToken)
        {
            challengeResultData = null;
        }

        EquipmentStats.Instance.ClearChallengeData();

        // Need to set this before payout so that the payout can use the challenge result
        ProfileManager.Instance.Profile.LastChallengeResult = challengeResultData;
        ProfileManager.Instance.ClearProgress();
        // Saves after progress is cleared and the challenge result is set, so the saved profile
        // carries both.
        ProfileManager.Instance.SaveAsync(true);

        ShadowRealmTableProp.DisableChallengeRealm();

        yield return StartCoroutine(tokenManager.ActivatePending(deathType));

        // Show Scores
        UISelection.BlockSelection(this);

        // Unscored challenges finish immediately; scored ones finish only when the score screen's
        // close handler calls OnPostComplete.
        if(m_challenge.IsScored)
        {
            yield return StartCoroutine(DisplayScores());
        }
        else
        {
            OnPostComplete();
        }
    }

    private void OnPostComplete()
    {
        StartCoroutine(DoPostComplete());
    }

    /// <summary>
    /// Reached either directly from Startup or after the score dialog closes. The table scene is
    /// reset to default only when not replaying, and the discard's callback ResetGame picks the
    /// next state.
    /// </summary>
    private IEnumerator DoPostComplete()
    {
        // Play the lose bet animation for any unclaimed challenge tokens
        if(TokenManager.Instance.HasUnclaimedChallengeTokens)
        {
            yield return StartCoroutine(TokenManager.Instance.PlayLoseBetAnimation(m_challenge.Card, null));
        }

        TokenManager.Instance.OnChallengeComplete();

        // Unload Challenge Table | Challenge Music
        if(!m_repeatChallenge)
        {
            yield return StartCoroutine(CardTableLoader.Instance.SetScene(CardTableLoader.CardTableSceneType.Default));
        }
        
        PlayerRuleChanges.UnequipAll();
        m_cardTableDiscard.Execute(ResetGame);
    }

    /// <summary>
    /// The close handler is subscribed before the menu is pushed, Push is retried every frame until
    /// it returns true, and the scoreboard animates only after the push transition ends.
    /// </summary>
    private IEnumerator DisplayScores()
    {
        while(MenuManager.Instance.IsTransitioning)
        {
            yield return null;
        }

        Voice.Instance.PostTrigger(Voice.Trigger.ChallengeScore);

        ScoreData playerScore = Player.Instance.RunScore;
        ScoreData bestScore = ScoreUtils.GetHighScore(ProfileManager.Instance.Profile, playerScore);

        UIScoreDisplay scoreDisplay = MenuManager.Instance.ScoreMenu.GetComponentInChildren<UIScoreDisplay>(true);
        scoreDisplay.OnCloseEvent += HandleOnScoresClosed;
        scoreDisplay.SetBackground(false);
        scoreDisplay.DisplayScores(playerScore, bestScore, true, true);

        // Push Score Menu
        while(!MenuManager.Instance.Push(MenuManager.Instance.ScoreMenu))
        {
            yield return null;
        }

        while(MenuManager.Instance.IsTransitioning)
        {
            yield return null;
        }

        scoreDisplay.AnimateScoreboard();
    }

    /// <summary>
    /// The handler unsubscribes itself so a later close of the same display does not run it twice;
    /// only Restart records the companion shown and sets a replay.
    /// </summary>
    private void HandleOnScoresClosed(UIScoreDisplay.CloseAction a_closeAction, UIScoreDisplay a_scoreDisplay)
    {
        a_scoreDisplay.OnCloseEvent -= HandleOnScoresClosed;

        if(a_closeAction == UIScoreDisplay.CloseAction.Restart)
        {
            m_chosenCompanion = a_scoreDisplay.CurrentCompanion;
            m_repeatChallenge = true;
        }
        else
        {
            m_repeatChallenge = false;
        }

        StartCoroutine(CloseScoreDialog());
    }

    /// <summary>
    /// Pop is retried every frame until it succeeds; on a replay the camera fades to black over 0.5
    /// s and the same time is waited before completing.
    /// </summary>
    private IEnumerator CloseScoreDialog()
    {
        // Pop Score Menu
        while(!MenuManager.Instance.Pop(MenuManager.Instance.ScoreMenu.Priority))
        {
            yield return null;
        }

        if(m_repeatChallenge)
        {  
            UI3D.Instance.UICameraFade.FadeToColor(Color.black, 0.5f);

            yield return new WaitForSeconds(0.5f);
        }

        OnPostComplete();
    }

    /// <summary>
    /// Four cases: a replay always goes to OnReadyForReset wherever the challenge card is;
    /// otherwise the card is dealt back over 0.5 s when it sits outside the challenge container, or
    /// OnChallengeCardReturn is called directly with nulls when it is already there.
    /// </summary>
    private void ResetGame()
    {
        // only post a win if the challenge was not failed
        if (!Failed)
        {
            Voice.Instance.PostTrigger(Voice.Trigger.Win);
        }


        if (Challenge.Instance.Card.Container != ChallengeMap.Instance.ChallengeCardContainer)
        {
            if (m_repeatChallenge)
            {
                OnReadyForReset();
            }
            else
            {   //Return challenge card visually and update card to new ChallengeData
                Card.Deal(Challenge.Instance.Card, ChallengeMap.Instance.ChallengeCardContainer, 0.5f, OnChallengeCardReturn);
            }
        }
        else
        {
            if(m_repeatChallenge)
            {
                OnReadyForReset();
            }
            else
            {
                OnChallengeCardReturn(null, null);
            }
        }
    }

    private void OnReadyForReset()
    { 
        // setup player data for challenge

        // This should be done here and only here so that we know we're
        // in a good state when setting up for next challenge.
        // If it's done anywhere else we need to make sure to catch all
        // the edge cases which leads to bugs if we don't.
        Player.Instance.ClearInventory();
        // Order matters: the player is rebuilt and the challenge recreated before the companion is
        // swapped, attempts are counted and saved, and the starting cards are created, all before
        // the state changes.
        Player.Instance.Init();

        // Reset analytics
        Analytics.Reset();

        // Force to reset challenge data
        ChallengeCard card = Challenge.Instance.ChallengeCard;
        card.CreateChallenge();

        UpdateCompanion();

        Challenge.Instance.Data.TimesAttempted++;

        Challenge.SaveToProfile(Challenge.Instance);
        Analytics.PostChallengeStart();

        CreateCards();

        // Replace Challenge Music
        MusicManager.Instance.Replace(CardTableManager.Instance.MapMusic);

        // The static restart flag is set before switching so GameState_ChallengeSetup sees it on
        // entry.
        GameState_ChallengeSetup.m_restart = true;
        Game.Instance.SetActiveGameState<GameState_ChallengeSetup>();
    }

    /// <summary>
    /// Takes the first deck card whose companion type mask matches the chosen companion and
    /// replaces the challenge's companion list with a copy of its data; nothing changes when no
    /// companion was chosen or none matches.
    /// </summary>
    private void UpdateCompanion()
    {
        if (m_chosenCompanion != null)
        {
            Card card = Player.Instance.DeckCardSet.Cards.Find(c =>
            {
                CompanionCard companion = c as CompanionCard;
                return companion != null && companion.CompanionTypeMask == m_chosenCompanion.CompanionTypeMask;
            });

            if(card != null)
            {
                Challenge.Instance.PlayerDeckData.CompanionCardData.Clear();
                Challenge.Instance.PlayerDeckData.CompanionCardData.Add(new CardData(card.CardData));
            }
        }
    }

    private void CreateCards()
    {
        // Builds the starting deck from the dungeon and the player's deck set, creating each card
        // into the starting deck container.
        List<CardData> cards = Challenge.Instance.Dungeon.CreateStartingDeckData(Player.Instance.DeckCardSet);

        foreach(CardData data in cards)
        {
            Card.Create(data, DeckManager.Instance.StartingDeck, true);
        }
    }

    /// <summary>
    /// The card and container arguments are ignored; this only moves to the start state.
    /// </summary>
    private void OnChallengeCardReturn(Card a_card, CardContainer a_container)
    {
        Game.Instance.SetActiveGameState<GameState_Start>();
    }


    #region IUISelectionObject Members

    public SelectionCategory SelectionCategory
    {
        get { return SelectionCategory.Main; }
        // Assignments are ignored; the category is fixed at Main.
        set { }
    }

    #endregion

    #region IEndRunGameState Implementation

    public Menu DefaultMenu
    {
        get
        {
            return m_defaultMenu;
        }
    }

    /// <summary>
    /// Challenge endings with a Fail status get the challenge-fail menu, forfeits get the forfeit
    /// menu, and deaths get the wounds menu for Combat or Wounds and the starvation menu for
    /// Starvation. Any other combination returns null.
    /// </summary>
    public EndRunMenu GetEndRunMenu()
    {
        EndRunMenu menu = null;

        PlayerEndRunType endRunType = Player.Instance.EndRunType;

        if(endRunType == PlayerEndRunType.Challenge && m_challenge.Status == Challenge.StatusType.Fail)
        {
            menu = m_challengeFailMenu;
        }
        else if(endRunType == PlayerEndRunType.Forfeit)
        {
            menu = m_forfeitMenu;
        }
        else if(endRunType == PlayerEndRunType.Death)
        {
            PlayerDeathType deathType = Player.Instance.DeathType;

            if(deathType == PlayerDeathType.Combat || deathType == PlayerDeathType.Wounds)
            {
                menu = m_deathWoundsMenu;
            }
            else if(deathType == PlayerDeathType.Starvation)
            {
                menu = m_deathStarvationMenu;
            }
        }

        return menu;
    }

    #endregion
}
