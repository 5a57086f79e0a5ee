/*
 * Runs the exit from customisation back to the card table as one chain of coroutines started on
 * entry. The chain pops and re-pushes the customisation menu, then plays an exit camera that the
 * player camera blends from. OnPostCleanupComplete then runs the wormhole transition, swaps the
 * active cameras, unloads the customisation scene and reloads the card table. It restores either
 * combat or challenge-map state, depending on GameState_Customisation_In.Origin. Finally it waits
 * for blends, card moves and the camp-card return, which m_waitForReturn shares with
 * ReturnCampCard, before resetting Origin and calling OnComplete.
 */
using System.Collections;
using UnityEngine;

public class GameState_Customisation_Out : GameState, ITransition
{
	[SerializeField]
	private CustomisationHelper m_CustomisationHelper = null;

	[SerializeField]
	private Menu m_customisationMenu = null;

	[SerializeField]
	private Camera m_cardTable3DUICamera = null;

	[Header("Scene Exit")]
	[SerializeField]
	private AnimatedCamera m_animatedExitCamera = null;

	/// <summary>
	/// Static, so it is shared by every instance; it is invoked once, and only when set, at the
	/// very end of OnPostCleanupComplete.
	/// </summary>
	public static OnCompleteDelegate OnComplete { get; set; }

	/// <summary>
	/// Set when a camp card's return is started and cleared by ReturnCampCard; the final wait loop
	/// polls it.
	/// </summary>
	private bool m_waitForReturn = false;

	protected override void OnEnter()
	{
		Debug.Log("GameState_Customisation_Out.OnEnter");
		UIInputManager.DisableCursor = true;
		StartCoroutine(this.Startup());
	}

	protected override void OnExit()
	{
		Debug.Log("GameState_Customisation_Out.OnExit");
		MenuManager.Instance.Pop(this.m_customisationMenu.Priority);
		UIInputManager.DisableCursor = false;
	}

	private IEnumerator Startup()
	{
		// Each call is retried every frame until it reports success, so the pop must complete
		// before the push is attempted.
		while (!MenuManager.Instance.Pop(m_customisationMenu.Priority))
		{
			yield return null;
		}

		while (!MenuManager.Instance.Push(m_customisationMenu))
		{
			yield return null;
		}

		yield return StartCoroutine(LevelTransition());
		yield return StartCoroutine(OnPostCleanupComplete());
	}

	private IEnumerator LevelTransition()
	{
		Analytics.PostCustomisationDuration(CustomisationManager.Instance.Timer);
		m_CustomisationHelper.TransitionSceneOut();

		// The copy is parented without keeping its world pose, played as a coroutine owned by this
		// state, and set as the player camera's blend source with instant blending.
		AnimatedCamera camera = Instantiate(m_animatedExitCamera);
		camera.transform.SetParent(CustomisationManager.Instance.transform, false);
		StartCoroutine(camera.Play(this));
		Fentera.Cameras.PlayerCamera.Instance.SetBlendFrom(camera);
		Fentera.Cameras.PlayerCamera.Instance.InstantBlend = true;

		while (Fentera.Cameras.PlayerCamera.Instance.IsActiveCameraBlending)
		{
			yield return null;
		}
		
		// Restored only after the blend finishes, so that later player-camera blends are not
		// instant.
		Fentera.Cameras.PlayerCamera.Instance.InstantBlend = false;
	}

	private IEnumerator OnPostCleanupComplete()
	{
		// The override stays on for the whole sequence and is switched off only if the coroutine
		// runs to its last line.
		Fentera.Graphics.VsyncManager.SyncToRefreshOverrride = true;

		yield return null;

		// Started without waiting; the wormhole transition begins about half a second later.
		this.StartCoroutine(UI3D.Instance.Wormhole.DisplayPreWormholeMesh());

		yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(UI3D.Instance.BeginWormholeTransition(MeshWormhole.Direction.Out, Fentera.Cameras.PlayerCamera.Instance.CameraFadeComponent));

		yield return UI3D.Instance.FadeMeshWormholeIn();

		if(CardCamera.Instance != null)
			CardCamera.Instance.UsePlayerCamera = false;

		yield return null;

		this.m_cardTable3DUICamera.gameObject.SetActive(true);
		Fentera.Cameras.PlayerCamera.Instance.gameObject.SetActive(false);

		// The scene is captured before CleanCustomisation runs, and the field is nulled only once
		// the unload has finished.
		Scene currentCustomisationScene = this.m_CustomisationHelper.CurrentCustomisationScene;
		this.m_CustomisationHelper.CleanCustomisation();

		yield return StartCoroutine(GenericSceneLoader.Instance.Unload(currentCustomisationScene));
		this.m_CustomisationHelper.CurrentCustomisationScene = null;

		yield return null;

		// The loader's routine is stepped by hand and each yielded value is passed on, so it runs
		// inside this coroutine; a null routine is skipped.
		IEnumerator returnToCardTable = CardTableLoader.Instance.LoadRoutine();
		if (returnToCardTable != null)
		{
			while (returnToCardTable.MoveNext())
			{
				yield return returnToCardTable.Current;
			}
		}

		yield return null;

		UIModels uiModels = UIModels.Instance;
		if (uiModels != null)
			uiModels.Show();

		if (GameState_Customisation_In.Origin == GameState_Customisation_In.CustomisationOrigin.Combat)
		{
			DeckManager deckManager = DeckManager.Instance;

			deckManager.HideDecksAndSpreads(false);
			DeckManager.Instance.StatHand.ShowHand(false);
			DeckManager.Instance.PlayerCompanionHand.ShowHand(false);
			yield return null;

			Dealer.Instance.PlayAnimation(Dealer.Animation.Idle);
		}

		else if (GameState_Customisation_In.Origin == GameState_Customisation_In.CustomisationOrigin.ChallengeMap)
		{
			if (Map.Instance != null && Map.Instance.PlayerCounter != null)
			{
				Map.Instance.PlayerCounter.Show();
			}
		}

		yield return null;

		if (Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.Instance != null)
		{
			Fentera.EnvironmentalStates.CaravanEnvironmentStateManager.Instance.Show();
		}

		// Defaults to the map exit camera and is replaced by the combat exit camera when returning
		// to combat.
		FixedCamera CardTableCamera = CardCamera.Instance.ExitCustomisationMapCamera;

		if (GameState_Customisation_In.Origin == GameState_Customisation_In.CustomisationOrigin.Combat)
		{
			DeckManager deckManager = DeckManager.Instance;

			// Each encounter card is re-placed into the combat intro container with zero duration,
			// so it snaps into place instead of animating.
			for (int i = 0; i < deckManager.EncounterContainer.Cards.Count; i++)
			{
				EncounterCard encounterCard = deckManager.EncounterContainer.Cards[i] as EncounterCard;
				if (encounterCard != null)
				{
					encounterCard.UpdateRevealedAppearance();
				}

				CardContainer.ArrangeData arrangeData = new CardContainer.ArrangeData();
				arrangeData.Card = encounterCard;
				arrangeData.Cards = deckManager.EncounterContainer.Cards;
				arrangeData.Parent = deckManager.CombatIntroContainer.transform;
				arrangeData.Layout = deckManager.CombatIntroContainer.Layout;
				arrangeData.Duration = 0.0f;

				CardContainer.ArrangeCard(arrangeData);
			}

			deckManager.FriendlyContainer.RepositionCards(null);
			deckManager.EnemyContainer.RepositionCards(null);
			deckManager.DisplayContainer.RepositionCards(null);

			deckManager.StatHand.Container.RepositionCards(null);
			deckManager.StatHand.RefreshStatHand();

			CardTableCamera = CardCamera.Instance.ExitCombatCamera;
		}

		CardCamera.Instance.Add(CardTableCamera, 0);

		yield return null;

		// The UI cameras are re-enabled only outside dev runs.
		if (!Game.IsDevRun)
		{
			UI2D.Instance.UICamera.enabled = true;
			UI3D.Instance.UICamera.enabled = true;
		}

		yield return UI3D.Instance.FadeMeshWormholeOut(UI3D.Instance.UICameraFade, true);

		// Cleared before the branches, so only the camp-card path below can make the final loop
		// wait on it.
		this.m_waitForReturn = false;

		if (GameState_Customisation_In.Origin == GameState_Customisation_In.CustomisationOrigin.Combat)
		{
			Encounter.Instance.Card.TriggerEffect("exit_combat_portal");

			Dealer.Instance.PlayAnimation(Dealer.Animation.CombatOutro);

			DeckManager.Instance.EncounterContainer.RepositionCards(1.5f, 0.5f);
		}
		else
		{
			Card card = DeckManager.Instance.ChallengeMapCampIntroContainer.TopCard;
			if (card != null)
			{
				card.TriggerEffect("exit_combat_portal");

				this.m_waitForReturn = true;
				// With a 1.5 delay and a 2.0 time, the flag clears about 3.5 seconds later: 1.5 of
				// waiting, then a 2.0 discard.
				StartCoroutine(this.ReturnCampCard(card, 1.5f, 2.0f));
			}
		}

		CardCamera.Instance.Remove(CardTableCamera, 2, 0);

		// Waits until all three have settled: the card camera blend, the encounter container's
		// transition, and the camp card's return.
		while (CardCamera.Instance.IsActiveCameraBlending || DeckManager.Instance.EncounterContainer.IsTransitioning() || this.m_waitForReturn)
		{
			yield return null;
		}

		// Resetting the origin means a later entry that does not set it is treated as coming from
		// the card table.
		GameState_Customisation_In.Origin = GameState_Customisation_In.CustomisationOrigin.CardTable;

		if (OnComplete != null)
		{
			OnComplete();
		}

		Fentera.Graphics.VsyncManager.SyncToRefreshOverrride = false;
	}

	private IEnumerator ReturnCampCard(Card a_card, float m_delay, float m_time)
	{
		// Because of `new`, this is Unity's WaitForSeconds type, not this class's method of the
		// same name.
		yield return new WaitForSeconds(m_delay);

		Card.Discard(a_card, ChallengeMap.Instance.ChallengeCardContainer, m_time);
		yield return new WaitForSeconds(m_time);

		this.m_waitForReturn = false;
	}

	public delegate void OnCompleteDelegate();

	/// <summary>
	/// Always false, so the WaitForSeconds method below always runs for its full time.
	/// </summary>
	public bool Skip
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Polls Time.time once per frame. For example, starting at 10.0 with 0.5, it ends on the first
	/// frame where Time.time is 10.5 or more.
	/// </summary>
	public IEnumerator WaitForSeconds(float a_time)
	{
		float start = Time.time;
		while (Skip == false && Time.time - start < a_time)
		{
			yield return null;
		}
	}

	public bool CanProceed
	{
		get
		{
			return true;
		}
	}
}
