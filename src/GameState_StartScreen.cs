/*
 * Runs the title screen in order. It hides the UI models, the UI camera and the caravan
 * environment, then shows the idle menu until StartScreenController stops waiting. It then pushes
 * the out menu and waits for the transition to finish. Last, it sets up the load spinner, restores
 * the camera and models and moves to the profile state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameState_StartScreen : GameState {
    [SerializeField]
    Menu m_idleMenu;

	[SerializeField]
	Menu m_readyMenu;

	[SerializeField]
	Menu m_outMenu;

	[SerializeField]
	UISelectableGroup m_selectableGroup;

	[SerializeField]
	AnimatedProp m_startSequence;

	[SerializeField]
	Transition[] m_blackBarTransitions;

	protected override void OnEnter () {
		StartCoroutine(StartUp ());
	}

	protected override void OnExit () {
	}

	IEnumerator StartUp () {
		UIManager.Instance.TriggerEffect("start_screen_start");

		if(UIModels.Instance != null)
			UIModels.Instance.Hide();
		UI3D.Instance.UICamera.cachedCamera.enabled = false;

		if (Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.Instance != null) {
			Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.Instance.gameObject.SetActive(false);
		}

		// start the real inits for any systems we need
		yield return StartCoroutine(Continue());
	}

	IEnumerator Continue() {
		bool skipStartScreen = false;

		// shows the idle title cards and music
		if (!skipStartScreen) {
			// A failed Push is retried every frame until the idle menu is accepted.
			while (!MenuManager.Instance.Push(m_idleMenu)) {
				yield return null;
			}
			while (StartScreenController.Instance.IsWaiting()) {
				yield return null;
			}
		}
		else {
			UIManager.Instance.TriggerEffect("start_screen_sequence_start");

			// reset profile state
			ProfileManager.Instance.UnloadProfile();
		}

		while(!MenuManager.Instance.Push(m_outMenu)) {
			yield return null;
		}
		// The spinner setup and camera re-enable wait until the out menu has finished its
		// transition.
		while(MenuManager.Instance.IsTransitioning) {
			yield return null;
		}

		MenuManager.Instance.LoadSpinner.SetAutoShow();

		UIManager.Instance.TriggerEffect("start_screen_end");

		if (UIModels.Instance != null)
			UIModels.Instance.Show();
		// Turns back on the UI camera that StartUp disabled.
		UI3D.Instance.UICamera.cachedCamera.enabled = true;

		yield return null;

		// go to profile gamestate - login/select 
		Game.Instance.SetActiveGameState<GameState_Profile>();
	}
}
