/*
 * Startup waits for platform IO, then loads equipment data from the profile, resets the player and
 * caravan environment and clears analytics, then picks the next state. Saved progress leads to the
 * map and a live challenge to the challenge map. Otherwise a first run plays the intro, pending
 * token activations lead to token unlock, and anything else goes to attract. OnExit pops the
 * primary menus unless the intro was chosen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fentera.Data;

public class GameState_Start : GameState {
	/// <summary>
	/// Flag to determine if we need to show an intro sequence
	/// </summary>
	bool m_isIntro;

	protected override void OnEnter() {
		StartCoroutine(Startup());
	}

	protected override void OnExit() {
		// m_isIntro is set only on the intro branch, so the primary menu stack is left untouched
		// for that state.
		if (!m_isIntro) {
			MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary);
		}
	}

	IEnumerator Startup() {
		var platform = Fentera.Platform.PlatformLocator.GetCurrentPlatform();
		// Yields one frame at a time, so the profile is not read while platform IO is still
		// running.
		while (platform.PerformingAsyncIO) {
			yield return null;
		}
		
		ProfileManager profile = ProfileManager.Instance;

		bool bNeedsUpgrade = profile.CheckForUpdate();
		// A failure to load equipment stats is logged, and startup goes on with the rest of the
		// profile.
		try {
			EquipmentStats.Instance.LoadGlobalData(profile.Profile.EquipmentData);
		} catch (System.Exception) {
			Debug.LogError("Error loading Equipment Stats from Global Data");
		}
		var loadedData = profile.Profile.SaveData;

		Player.Instance.ClearInventory();
		Player.Instance.Init();

		if(Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.Instance != null) {
			Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.SetPendingState((Fentera.EnvironmentalStates.EnvironmentStateCaravanType)ProfileManager.Instance.Profile.CaravanEnvironmentState );
			Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.Instance.Show();
		}

		// Clear out analytics currency tracking.
		Analytics.Reset();

		yield return null;

		GameState_Map.FirstChallengeRun = false;

		AddonManager addons = AddonManager.Instance;
		if (loadedData != null) {
			profile.LoadProgress(loadedData);

			addons.ApplyNewAddons();
			Analytics.PostChallengeContinue();

			yield return null;
			Game.Instance.SetActiveGameState<GameState_Map>();
		}
		else if (Challenge.Instance != null) {
			// Continue the current challenge...
			addons.ApplyNewAddons();
			Game.Instance.SetActiveGameState<GameState_ChallengeMap>();
		}
		else {
			addons.ApplyNewAddons();

			
			// Start the game depending on our current state.
			if (IsFirstRun(ProfileManager.Instance.Profile)) {
				m_isIntro = true;
				Game.Instance.SetActiveGameState<GameState_Intro>();
			}
			else if(TokenManager.Instance.AnyPendingActivations) {
				Game.Instance.SetActiveGameState<GameState_TokenUnlock>();
			}
			else {
				Game.Instance.SetActiveGameState<GameState_Attract>();
			}
		}
	}

	public static bool IsFirstRun(ProfileData a_saveData) {
		// A first run means the profile has no challenge data. It still returns false, after
		// logging an error, when there is no first campaign challenge card.
		if (a_saveData.ChallengeData.Count == 0) {
			ChallengeCard fccc = ChallengeManager.Instance.FirstCampaignChallengeCard;
            if (fccc == null)
            {
                Debug.LogError("either ChallengeManager has no challenge tiers or the first challenge tier has no challenges in it.");
                return false;
            }

            return true;
        }
		else {
			return false;
		}
	}
}
