using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameState_TokenUnlock : GameState {
	/// <summary>
	/// One-shot flag set from outside. It is cleared at the end of Startup, so it applies to a
	/// single visit only.
	/// </summary>
	public static bool SHOW_CHALLENGE_CARD = false;

	[SerializeField]
	private Menu m_menu;

	[SerializeField]
	private MusicSet m_challengeRewardMusic;

	protected override void OnEnter() {
        StartCoroutine(Startup());
	}

	protected override void OnExit() {
		// everything we don't want to display anymore
		MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary);
	}

	IEnumerator Startup() {
        UISelection.BlockSelectionByCategory(SelectionCategory.Main);

		Challenge challenge = Challenge.Instance;
		MenuManager menuManager = MenuManager.Instance;
		TokenManager tokenManager = TokenManager.Instance;
		ShardManager shardManager = ShardManager.Instance;

		CardCamera.Instance.Add(CardCamera.Instance.MapCamera);
		// Wait for the map camera blend to finish before pushing the menu.
		while(CardCamera.Instance.IsActiveCameraBlending) {
			yield return null;
		}

		// If a menu transition is already running, the menu and card deal are skipped, but the
		// rewards below are still activated.
		if(!menuManager.IsTransitioning) {
			if(menuManager.Push(m_menu)) {
				while(menuManager.IsTransitioning) {
					yield return null;
				}

				if (SHOW_CHALLENGE_CARD && challenge != null && challenge.Card != null) {
					CardContainer container = TokenManager.Instance.GetContainerForCard(challenge.Card);

					Card.DealData dealData = new Card.DealData();
					dealData.Card = challenge.Card;
					dealData.ToContainer = container;
					Card.Deal(dealData);
					while(container.IsTransitioning()) {
						yield return null;
					}
				}
			}
		}

		// claim challenge rewards. Wait until they finish before closing the menu and such!

		// This can take some time to let us do events, but we need to wait for the event to come back
		yield return StartCoroutine(shardManager.ActivatePending());

        Debug.Log("[TOKENUNLOCK] Return Token");

        if ( tokenManager.HasUnclaimedChallengeTokens && SHOW_CHALLENGE_CARD && challenge != null && challenge.Card != null ) {
            yield return StartCoroutine( tokenManager.PlayLoseBetAnimation( challenge.Card ) );
        }
			
		// Tokens are activated only after shard activation has completed.
		yield return StartCoroutine(tokenManager.ActivatePending());
		tokenManager.OnChallengeComplete();

		if (SHOW_CHALLENGE_CARD && challenge != null && challenge.Card != null) {
			challenge.Card.Back();
		}
		SHOW_CHALLENGE_CARD = false;

		// With all the unlocks, we should re-evaluate who needs upgrading...
		ProfileManager.Instance.CheckForUpdate();

		// Runs after the profile update check above, which follows all unlocks.
		if(Player.Instance != null ) {
			Player.Instance.Init();
		}

		Game.Instance.SetActiveGameState<GameState_ChallengeMap>();
	}
}
