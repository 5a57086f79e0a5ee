/*
 * Shows the end credits: on entry, Startup swaps the music, blends to the attract camera, pushes
 * the credits menu and locks its selection group. When auto-scroll finishes, SwitchToAttractCamera
 * swaps in the attract menu. Continue can be reached from Pause or from either selectable; it runs
 * once per entry and then moves to token unlock or the challenge map.
 */
using System.Collections;
using UnityEngine;

public class GameState_EndCredits : GameState
{
	#region Variables

	[SerializeField]
	private Menu m_creditsMenu = null;

	[SerializeField]
	private UISelectableGroup m_creditSelectGroup = null;

	[SerializeField]
	private UISelectable m_creditSelectable = null;

	[SerializeField]
	private Menu m_attractCreditsMenu = null;

	[SerializeField]
	private UISelectableGroup m_attractSelectGroup = null;
	
	[SerializeField]
	private UISelectable m_attractSelectable = null;

	[SerializeField]
	private CreditsControls m_creditsControls = null;

	[SerializeField]
	private SoundSet m_music = null;

	/// <summary>
	/// Reset in Startup on each entry; blocks repeated Continue calls from input and selectables.
	/// </summary>
	private bool m_continuePressed = false;

	#endregion // Variables

	#region Unity Functions

	private void Awake()
	{
		if(m_creditsControls != null)
		{
			// Subscribed once here, not per entry, so it stays across enter and exit; manual
			// scrolling is kept off.
			m_creditsControls.OnAutoScrollComplete += this.OnScrollComplete;
			m_creditsControls.AllowManualScrolling = false;
		}
	}

	protected override void OnEnter()
	{
		UIInputManager.OnInputButton += OnInputButton;

		StartCoroutine(Startup());
	}

	protected override void OnExit()
	{
		UIInputManager.OnInputButton -= OnInputButton;
	
		MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary);
		UISelection.UnlockGroup(m_creditSelectGroup);
	}

	#endregion // Unity Functinos

	#region Class Functions

	private IEnumerator Startup()
	{
		UIManager.Instance.TriggerEffect("credits_start");

		m_music.Init();
		MusicManager.Instance.Replace(m_music);

		CardCamera cardCamera = CardCamera.Instance;

		cardCamera.Add(cardCamera.AttractCamera);
		while (cardCamera.IsActiveCameraBlending)
		{
			yield return null;
		}
		cardCamera.AttractCamera.enabled = true;

		// Retried every frame until the menu stack accepts the push.
		while (!MenuManager.Instance.Push(m_creditsMenu))
		{
			yield return null;
		}

		m_continuePressed = false;

		// The select action is attached only if this group becomes the current selection group.
		UISelection.BlockSelection(m_creditSelectGroup);
		UISelection.UnlockGroup(m_creditSelectGroup);
		if (UISelection.TrySetGroup(m_creditSelectGroup))
		{
			UISelection.LockGroup(m_creditSelectGroup);
			m_creditSelectable.SelectAction = s =>
			{
				Continue();
			};
		}

		yield return new WaitForSeconds(m_creditsControls.AutoScrollDelay);
	}

	private void OnInputButton(InputButton a_inputButton)
	{
		if(a_inputButton == InputButton.Pause)
		{
			Continue();
		}
	}

	private void Continue()
	{
		if(m_continuePressed == false)
		{
			UIInputManager.OnInputButton -= OnInputButton;
			m_continuePressed = true;
			// Stops Startup and SwitchToAttractCamera if they are running, so neither pushes a
			// menu after leaving.
			StopAllCoroutines();
			UISelection.BlockSelection(m_creditSelectGroup);
			MusicManager.Instance.Pop(m_music);
			UIManager.Instance.TriggerEffect("credits_stop");

			// Pending token or shard activations route to the token unlock state with the
			// challenge card shown; otherwise play goes straight to the challenge map.
			if (TokenManager.Instance.AnyPendingActivations || ShardManager.Instance.AnyPendingActivations)
			{
				GameState_TokenUnlock.SHOW_CHALLENGE_CARD = true;
				Game.Instance.SetActiveGameState<GameState_TokenUnlock>();
			}
			else
			{
				Game.Instance.SetActiveGameState<GameState_ChallengeMap>();
			}
		}
	}

	private void OnScrollComplete()
	{
		StartCoroutine(SwitchToAttractCamera());
	}

	private IEnumerator SwitchToAttractCamera()
	{
		while(MenuManager.Instance.PopAndPush(m_attractCreditsMenu) == false)
		{
			yield return null;
		}

		m_attractSelectable.GetComponent<Transition>().SetAutoShow(0.5f, false);
		m_attractSelectable.IsSelectable = true;
		m_attractSelectable.SelectAction = s =>
		{
			Continue();
		};

		UISelection.UnlockGroup(m_attractSelectGroup);
		if (UISelection.TrySetGroup(m_attractSelectGroup))
		{
			UISelection.LockGroup(m_attractSelectGroup);
		}
	}

	#endregion // Class Functions
}
