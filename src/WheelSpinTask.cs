/*
 * Runs the wheel-of-fortune minigame as a NodeCanvas action task, from laying cards on the wheel
 * to handing the result back to the graph. Setup draws and spreads the cards and fires two setup
 * events in a chain. It then waits for the dealer's flick animation, or a two-second timeout,
 * before spinning. The player stops the wheel once it reaches full speed. Optional respins and
 * nudges loop back through the same spin and evaluate handlers. Exit writes the chosen and
 * remaining cards into blackboard lists, runs the configured exit actions one after another,
 * discards leftovers, posts a voice line, and fires the completion events before EndAction; the
 * static m_runningTask exposes the live instance meanwhile.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Fentera;

[Serializable]
[Name("Wheel Spin")]
[Category("Wheel")]
public class WheelSpinTask: ObservableTask, IMinigameTask, ITaskHolder, IKeywordOwner
{
	/// <summary>
	/// Read only in Exit, and only when m_clearLists is false and a card was chosen; it strips
	/// every entry sharing the chosen card's AssetGuid from each segment's source list.
	/// </summary>
	[SerializeField][HideInInspector]
	public bool m_removeChosenFromSource = false;
	/// <summary>
	/// When true, Exit empties every segment's BBCards list, and this takes precedence over
	/// m_removeChosenFromSource.
	/// </summary>
	[SerializeField][HideInInspector]
	public bool m_clearLists = true;

	/// <summary>
	/// DoExitTasks queues this once for the chosen card, after the remaining-card actions.
	/// </summary>
	[SerializeField][HideInInspector]
	public ActionTaskCard m_chosenActionTask = null;
	/// <summary>
	/// DoExitTasks queues this once per remaining card, each time with that card as agent, ahead of
	/// the chosen and exit actions.
	/// </summary>
	[SerializeField][HideInInspector]
	public ActionTaskCard m_remainingActionTask = null;
	/// <summary>
	/// Queued last and run with this task's own agent rather than a card.
	/// </summary>
	[SerializeField][HideInInspector]
	public ActionTask m_exitActionTask = null;

	/// <summary>
	/// Set to the Id of the segment the wheel stops on, and overwritten after each nudge.
	/// </summary>
	[SerializeField][HideInInspector]
	public BBParameter<string> m_resultSegmentIdVar = new BBParameter<string>();

	public enum SHUFFLE_TYPE
	{
		RoundRobin = 1,
		Random = 2,
		ListByList = 3
	}

	[SerializeField][HideInInspector]
	public BBParameter<SHUFFLE_TYPE> m_shuffleType = new BBParameter<SHUFFLE_TYPE>(SHUFFLE_TYPE.RoundRobin);
	[SerializeField][HideInInspector]
	[IncludeParseVariables]
	public WheelOfFortune.WheelData m_wheelData = new WheelOfFortune.WheelData();

	/// <summary>
	/// The chosen card is appended as a CardLink unless it is a ChanceCard; the list must already
	/// exist, because a null value is skipped rather than created.
	/// </summary>
	[SerializeField][HideInInspector]
	public BBParameter<List<CardLink>> m_bbCardsChosen = new BBParameter<List<CardLink>>();
	/// <summary>
	/// Receives remaining segment cards, leaving out chance cards and duplicated instances.
	/// </summary>
	[SerializeField][HideInInspector]
	public BBParameter<List<CardLink>> m_bbCardsRemaining = new BBParameter<List<CardLink>>();
	/// <summary>
	/// When true, the remaining segment cards join the discard batch in CompleteExit.
	/// </summary>
	[SerializeField][HideInInspector]
	public bool m_discardRemaining = true;

	/// <summary>
	/// Selects the dungeon's wheel spin settings; the three offsets below are added to them, e.g.
	/// TurnDuration 3 plus offset 0.5 gives a 3.5 spin.
	/// </summary>
	[SerializeField][HideInInspector]
	public WheelDifficulty m_difficulty = WheelDifficulty.Medium;
	[SerializeField][HideInInspector]
	public BBParameter<float> m_difficultyTurnDurationOffset = 0.0f;
	[SerializeField][HideInInspector]
	public BBParameter<float> m_difficultyOutDurationOffset = 0.0f;
	[SerializeField][HideInInspector]
	public BBParameter<float> m_difficultyOutVarianceOffset = 0.0f;

	/// <summary>
	/// Inversion swaps win and lose first, and suppression then clears both, so suppression wins
	/// when both are set.
	/// </summary>
	[SerializeField][HideInInspector]
	public BBParameter<bool> m_invertVoice = new BBParameter<bool>();
	[SerializeField][HideInInspector]
	public BBParameter<bool> m_suppressVoice = new BBParameter<bool>();

	public override ICameraProperties Camera
	{
		get
		{
			return CardCamera.Instance.WheelCamera;
		}
	}

	public WheelOfFortune.WheelData WheelData
	{
		get
		{
			return m_wheelData;
		}
	}

	public static WheelSpinTask RunningTask
	{
		get
		{
			return m_runningTask;
		}
	}

	public WheelDifficulty Difficulty
	{
		get
		{
			return m_difficulty;
		}
	}

	public Card Result
	{
		get
		{
			return m_chosenCard;
		}
	}

	/// <summary>
	/// Pairs an action with the agent it runs on, so one ActionTask can be queued several times for
	/// different cards.
	/// </summary>
	public class ActionTaskHolder
	{
		public ActionTask action;
		public Agent agent;

		public ActionTaskHolder(ActionTask a_action, Agent a_agent)
		{
			action = a_action;
			agent = a_agent;
		}
	}

	public delegate void WheelDelegate(WheelSpinTask a_task);
	/// <summary>
	/// Invoked from CompleteComplete only when a card was chosen.
	/// </summary>
	public static WheelDelegate OnCompleted;

	private static WheelSpinTask m_runningTask;

	private Card m_chosenCard;

	private WheelOfFortune m_wheel;
	/// <summary>
	/// Every segment card except the chosen one, built in Exit and reused in DoExitTasks.
	/// </summary>
	private List<Card> remainingCards;
	/// <summary>
	/// Batch discarded in CompleteExit; it starts with the wheel's created chance cards and may
	/// gain remaining and duplicated cards.
	/// </summary>
	private List<Card> remainingChanceCards;

	private List<ActionTaskHolder> m_exitActions;

	/// <summary>
	/// Built from the spin effect name plus "_stop" in Spin and triggered when the player stops the
	/// wheel.
	/// </summary>
	private string m_wheelSpinStopEffect;

	protected override Menu Menu
	{
		get
		{
			return MenuManager.Instance.WheelMenu;
		}
	}

	protected override string info
	{
		get
		{
			string str = "Wheel Spin Task";

			if (m_bbCardsChosen != null && m_bbCardsChosen.value != null)
			{
				str += "\ninto <" + m_bbCardsChosen + ">";
			}

			if (m_bbCardsRemaining != null && m_bbCardsRemaining.value != null)
			{
				str += "\nremaining into <" + m_bbCardsRemaining + ">";
			}

			str += "\n" + ActionTaskInfo(m_chosenActionTask, "chosen cards");
			str += "\n" + ActionTaskInfo(m_remainingActionTask, "remaining cards");
			str += "\n" + ActionTaskInfo(m_exitActionTask, "exit");

			return str;
		}
	}

	/// <summary>
	/// A null task reads "Do 'No Action'". An active task gets a pause marker when paused, or an
	/// arrow when running, before its summary.
	/// </summary>
	private string ActionTaskInfo(ActionTask a_task, string a_cardsLabel)
	{
		string cardsLabel = string.Empty;

		if (!string.IsNullOrEmpty(a_cardsLabel))
		{
			cardsLabel = "\non " + a_cardsLabel;
		}

		if (a_task == null)
		{
			return "Do 'No Action'" + cardsLabel;
		}
		else
		{
			string taskInfo = string.Empty;

			if (a_task.isActive)
			{
				string sign = !a_task.isPaused ? (!a_task.isRunning ? string.Empty : "► ") : "<b>||</b> ";
				taskInfo += sign + a_task.summaryInfo;
			}

			return "Do '" + taskInfo + cardsLabel;
		}
	}

	/// <summary>
	/// Subscribed in Setup and removed in OnStop, so a game-wide static reset clears the running
	/// task while one is live.
	/// </summary>
	static void StaticReset()
	{
		m_runningTask = null;
	}

	protected override void OnStop()
	{
		m_runningTask = null;

		Game.OnStaticReset -= StaticReset;

		base.OnStop();
	}

	/// <summary>
	/// The card spread runs concurrently with base.Setup; the flag loop then waits for whichever of
	/// the two finishes later.
	/// </summary>
	protected override IEnumerator Setup()
	{
		m_runningTask = this;

		Game.OnStaticReset += StaticReset;

		CardContainer container = DeckManager.Instance.WheelSpinContainer;
		m_wheel = container.GetComponent<WheelOfFortune>();

		Dealer.Instance.PlayAnimation(Dealer.Animation.WheelDrawCards);

		m_wheel.DrawCards(m_wheelData, m_shuffleType);
		TriggerEffect("wheel_show");

		bool waitingForSpread = true;
		StartCoroutine(m_wheel.SpreadCards(() => { waitingForSpread = false; }));

		yield return StartCoroutine(base.Setup());

		Voice.Instance.PostTrigger(Voice.Trigger.WheelStart);

		while (waitingForSpread)
		{
			yield return null;
		}

		Setup1();
	}

	/// <summary>
	/// Setup1 and Setup2 chain through event callbacks, so the card-level setup listeners finish
	/// before the simple-event listeners run, and only then does the dealer flick.
	/// </summary>
	private void Setup1()
	{
		EventManager.Trigger<CardEventWheelSetup>((Agent c) => { Setup2(); });
	}

	private void Setup2()
	{
		EventManager.Trigger<SimpleEventWheelSetup>((Agent c) => { SetupComplete();	});
	}

	private void SetupComplete()
	{
		// Set before the animation starts so the animation event, or the timeout, can clear it.
		m_waitingForDealer = true;
		Dealer.Instance.PlayAnimation(Dealer.Animation.WheelFlick, OnDealerSpinWheel);

		StartCoroutine(WaitForDealerSpin());
	}

	private bool m_waitingForDealer = false;
	/// <summary>
	/// Uses real time, so the two-second fallback is unaffected by timescale and Spin still runs if
	/// the "wheel_spin" event never arrives.
	/// </summary>
	private IEnumerator WaitForDealerSpin()
	{
		float timeout = Time.realtimeSinceStartup + 2f;

		while (m_waitingForDealer)
		{
			if (Time.realtimeSinceStartup > timeout)
			{
				m_waitingForDealer = false;
			}
			yield return null;
		}

		Spin();
	}

	private void OnDealerSpinWheel(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
	{
		switch(a_animationEvent.stringParameter)
		{
			case "wheel_spin":
				m_waitingForDealer = false;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// A respin re-enters here, so the previous result's highlight is removed first. Both handlers
	/// are subscribed per spin and each unsubscribes itself when it fires.
	/// </summary>
	private void Spin()
	{
		if (m_chosenCard != null)
		{
			m_chosenCard.PopHighlight(false);
			m_chosenCard = null;
		}

		m_wheel.OnSpinComplete += EvaluateSpin;
		m_wheel.OnSpinFullSpeed += EnableWheelInput;
		
		float spinDuration = Challenge.Instance.Dungeon.GetWheelSpin(m_difficulty).TurnDuration;
		spinDuration += m_difficultyTurnDurationOffset.value;

		m_wheel.StartSpin(spinDuration);

		string spinEffect = TriggerWheelSpinEffect(spinDuration);
		TriggerEffect(spinEffect);
		
		m_wheelSpinStopEffect = spinEffect + "_stop";
	}

	/// <summary>
	/// Scans from the last entry down and returns the first whose duration exceeds the turn time,
	/// e.g. durations [6,4,2] with a 3s turn skip 2 and return the 4 entry. With no match it falls
	/// back to entry 0, and with no entries it returns an empty string.
	/// </summary>
	private string TriggerWheelSpinEffect(float a_turnDuration)
	{
		WheelOfFortuneConfig.SpinSoundConfig[] spinSounds = m_wheel.Config.SpinSounds;

		for (int i = spinSounds.Length - 1; i >= 0; i--)
		{
			if (a_turnDuration < spinSounds[i].duration)
			{
				return spinSounds[i].effect;
			}
		}

		if (spinSounds.Length > 0)
		{
			return spinSounds[0].effect;
		}

		return string.Empty;
	}

	private void EnableWheelInput()
	{
		m_wheel.OnSpinFullSpeed -= EnableWheelInput;
		StartCoroutine(DoEnableWheelInput());
	}

	/// <summary>
	/// After a random 0.1–0.5s delay the group is unlocked and its default selectable wired to
	/// OnWheelSelect. The group and hovered object are locked only if TrySetGroup succeeds.
	/// </summary>
	private IEnumerator DoEnableWheelInput()
	{
		TriggerEffect("wheel_input_enabled");

		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));

		UISelection.UnlockGroup(m_wheel.SelectableGroup);
		m_wheel.SelectableGroup.DefaultSelectable.SelectAction = OnWheelSelect;

		if (UISelection.TrySetGroup(m_wheel.SelectableGroup, m_wheel.SelectableGroup.DefaultSelectable, true))
		{
			UISelection.LockGroup(m_wheel.SelectableGroup);
			UISelection.LockHoveredObject(m_wheel.SelectableGroup);
		}
	}

	/// <summary>
	/// Selection is blocked after StopSpin, so each spin accepts a single stop input.
	/// </summary>
	private void OnWheelSelect(UISelectable a_selectable)
	{
		TriggerEffect("wheel_on_input");

		if (!string.IsNullOrEmpty(m_wheelSpinStopEffect))
		{
			TriggerEffect(m_wheelSpinStopEffect);
		}

		float stopDuration = Challenge.Instance.Dungeon.GetWheelSpin(m_difficulty).OutDuration;
		stopDuration += m_difficultyOutDurationOffset.value;

		float stopVariance = Challenge.Instance.Dungeon.GetWheelSpin(m_difficulty).OutVariance;
		stopVariance += m_difficultyOutVarianceOffset.value;

		m_wheel.StopSpin(stopDuration, stopVariance);
		
		UISelection.BlockSelection(m_wheel.SelectableGroup);
	}

	/// <summary>
	/// A null segment keeps m_chosenCard as Spin left it, which is null. Listeners of the
	/// pre-respin event decide when CommenceRespin runs.
	/// </summary>
	private void EvaluateSpin(WheelOfFortune.CardSegment a_segment)
	{
		TriggerEffect("wheel_spin_finish");

		m_wheel.OnSpinComplete -= EvaluateSpin;

		if (a_segment != null)
		{
			m_chosenCard = a_segment.card;
			m_resultSegmentIdVar.value = a_segment.Id;
		}

		m_wheel.CanPromptReplay = true;

		EventManager.Trigger<CardEventWheelPreRespin>((Agent a) => { CommenceRespin(); });
	}

	/// <summary>
	/// Each respin spends one counter and loops back to Spin; with none left, play moves on to the
	/// nudge phase.
	/// </summary>
	private void CommenceRespin()
	{
		if (m_wheel.RespinsLeft > 0)
		{
			m_wheel.RespinsLeft--;
			Spin();
		}
		else
		{
			OnCancelRespin();
		}
	}

	private void OnCancelRespin()
	{
		EventManager.Trigger<CardEventWheelPreNudge>((Agent a) => { CommenceNudge(); });
	}

	/// <summary>
	/// EvaluateNudge calls back here, so the player may keep nudging until NudgesLeft reaches zero
	/// or they cancel.
	/// </summary>
	private void CommenceNudge()
	{
		if (m_wheel.NudgesLeft > 0)
		{
			m_wheel.NudgesLeft--;
			PromptNudge();
		}
		else
		{
			OnCancelNudge();
		}
	}

	private void OnCancelNudge()
	{
		TriggerEffect("wheel_card_selected");

		StartCoroutine(Exit());
	}

	private IEnumerator Exit()
	{
		m_wheel.ReplayTrackers.Clear();

		List<Card> duplicated = m_wheel.DuplicatedCards;
		
		if (duplicated.Contains(m_chosenCard))
		{
			CardContainer displayContainer = DeckManager.Instance.WheelSpinContainer;
			List<Card> displayDeck = displayContainer.Cards;

			for (int i = 0; i < displayDeck.Count; ++i)
			{
				Card currentCard = displayDeck[i];

				if (currentCard.CardData.Id == m_chosenCard.CardData.Id && !duplicated.Contains(currentCard))
				{
                    displayContainer.SwapCardIndicesAndPositions(m_chosenCard, currentCard);
					m_chosenCard = currentCard;
					break;
				}
			}
		}

		// The focus highlight pushed here is popped after the half-second hold below.
		if (m_chosenCard != null)
		{
			m_chosenCard.PushHighlight(Card.HighlightType.Focus);
			UIManager.Instance.TriggerEffect(m_chosenCard.OnMinigameWheelEffect);
		}

		remainingCards = new List<Card>();

		remainingChanceCards = new List<Card>();
		remainingChanceCards.AddRange(m_wheel.CreatedChanceCards.Cast<Card>());

		// Remaining cards.
		for (int i = 0; i < m_wheel.Segments.Count; i++)
		{
			remainingCards.Add(m_wheel.Segments[i].card);
		}

		remainingCards.Remove(m_chosenCard);
		remainingChanceCards.Remove(m_chosenCard as ChanceCard);

		// Add the chosen to the BB var.
		if (m_bbCardsChosen != null && m_bbCardsChosen.value != null)
		{
			if (m_chosenCard != null && !(m_chosenCard is ChanceCard))
			{
				m_bbCardsChosen.value.Add(new CardLink(m_chosenCard));
			}
		}

		if (m_bbCardsRemaining != null && m_bbCardsRemaining.value != null)
		{
			List<Card> remaining = new List<Card>();

			for (int i = 0; i < remainingCards.Count; i++)
			{
				if (remainingCards[i] is ChanceCard) { continue; }
				if (duplicated.Contains(remainingCards[i])) { continue; }

				remaining.Add(remainingCards[i]);
			}

			m_bbCardsRemaining.value.AddRange(remaining.Link<Card, CardLink>());
		}

		// Without this, the remaining cards are not part of the discard batch.
		if (m_discardRemaining)
		{
			remainingChanceCards.AddRange(remainingCards);
		}

		// Remove stuff from the lists.
		if (m_clearLists)
		{
			// Only segment lists whose blackboard variable currently holds a list are cleared.
			for (int i = 0; i < m_wheelData.Segments.Count; i++)
			{
				WheelOfFortune.SegmentData sd = m_wheelData.Segments[i];

				if (sd.BBCards != null && sd.BBCards.value != null)
				{
					sd.BBCards.value.Clear();
				}
			}
		}
		else if(m_removeChosenFromSource && m_chosenCard != null)
		{
			for (int i = 0; i < m_wheelData.Segments.Count; i++)
			{
				WheelOfFortune.SegmentData sd = m_wheelData.Segments[i];

				if (sd.BBCards != null && sd.BBCards.value != null)
				{
					// Matching on AssetGuid removes every copy of the chosen card's asset, not
					// just this instance.
					sd.BBCards.value.RemoveAll(c => c.AssetGuid == m_chosenCard.AssetGuid);
				}
			}
		}

		yield return new WaitForSeconds(0.5f);

		TriggerEffect("wheel_hide");

		if (m_chosenCard != null)
		{
			m_chosenCard.PopHighlight(true);
		}

		UISelection.BlockSelection(m_wheel.SelectableGroup);

		DoExitTasks();
	}

	/// <summary>
	/// Queue order is each remaining card's action, then the chosen card's, then the exit action;
	/// an empty queue completes immediately.
	/// </summary>
	private void DoExitTasks()
	{
		m_exitActions = new List<ActionTaskHolder>();

		if (m_remainingActionTask != null)
		{
			for (int i = 0; i < remainingCards.Count; i++)
			{
				m_exitActions.Add(new ActionTaskHolder(m_remainingActionTask, Agent.Make(remainingCards[i])));
			}
		}

		if (m_chosenActionTask != null && m_chosenCard != null)
		{
			m_exitActions.Add(new ActionTaskHolder(m_chosenActionTask, Agent.Make(m_chosenCard)));
		}

		if (m_exitActionTask != null)
		{
			m_exitActions.Add(new ActionTaskHolder(m_exitActionTask, agent));
		}

		DoNextTaskAction();
	}

	/// <summary>
	/// Only the head of the queue runs here; OnTaskEndAction advances it. A Failure status returned
	/// straight away ends the exit with false and leaves the rest unrun.
	/// </summary>
	private void DoNextTaskAction()
	{
		if (m_exitActions.Count == 0)
		{
			CompleteExit(true);
			return;
		}

		ActionTask task = m_exitActions[0].action;
		Agent action_agent = m_exitActions[0].agent;

		task.OnEndAction = OnTaskEndAction;

		task.ResetStatus();

		Status actionStatus = task.ExecuteAction(action_agent, blackboard, nestedBlackboards);

		if (actionStatus == Status.Failure)
		{
			CompleteExit(false);
			return;
		}
	}

	/// <summary>
	/// A null or false result abandons the queue. On success the callback is cleared and status
	/// reset, so the same ActionTask starts fresh for the next card.
	/// </summary>
	private void OnTaskEndAction(bool? success)
	{
		if (success == null || (!success.Value && success != null))
		{
			CompleteExit(false);
			return;
		}

		ActionTask task = m_exitActions[0].action;
		task.OnEndAction = null;
		task.ResetStatus();

		m_exitActions.RemoveAt(0);
		DoNextTaskAction();
	}

	/// <summary>
	/// A copy of the batch is handed to Discard because the original list is cleared in the discard
	/// callback.
	/// </summary>
	private void CompleteExit(bool a_success)
	{
		List<Card> duplicated = m_wheel.DuplicatedCards;
		
		if (duplicated.Count > 0)
		{
			remainingChanceCards.AddRange(duplicated);
		}

		Card.Discard(new CardBatchDeal.Data()
		{
			Cards = new List<Card>(remainingChanceCards),
			Callback = (data) => { StartCoroutine(CompleteExit_OnDiscard(a_success)); }
		});
	}

	private IEnumerator CompleteExit_OnDiscard(bool a_success)
	{
		remainingChanceCards.Clear();

		// When no chosen-card action is configured, the chosen card is dealt to the display
		// container after a short pause.
		if (m_chosenActionTask == null && m_chosenCard != null)
		{
			yield return new WaitForSeconds(0.25f);
			Card.Deal(m_chosenCard, DeckManager.Instance.DisplayContainer, CardCamera.Instance.EaseDuration, null);
		}

		if (m_chosenCard != null)
		{
			bool win = false;
			bool lose = false;

			GetVoiceTriggerResults(out win, out lose);

			if (m_invertVoice.value)
			{
				bool swap = lose;
				lose = win;
				win = swap;
			}

			if (m_suppressVoice.value)
			{
				win = lose = false;
			}

			if (win)
				Voice.Instance.PostTrigger(Voice.Trigger.WheelWin);
			else if (lose)
				Voice.Instance.PostTrigger(Voice.Trigger.WheelLose);
		}

		yield return StartCoroutine(TransitionCameraOut());

		Complete1();
	}

	/// <summary>
	/// Checks the card type in a fixed order: chance, fortune, modifier, monster, equipment, then
	/// rarity. A monster on the player team counts as a win and any other team as a loss, and
	/// equipment always counts as a win. Other values can leave both false, e.g. a chance type
	/// outside the four listed, which means no voice line.
	/// </summary>
	private void GetVoiceTriggerResults(out bool a_win, out bool a_lose)
	{
		ChanceCard chanceCard = m_chosenCard as ChanceCard;

		if (chanceCard != null)
		{
			a_win = (chanceCard.ChanceType == ChanceType.Favorable || chanceCard.ChanceType == ChanceType.Success);
			a_lose = (chanceCard.ChanceType == ChanceType.HugeFailure || chanceCard.ChanceType == ChanceType.Failure);
			return;
		}

		FortuneCard fortuneCard = m_chosenCard as FortuneCard;

		if (fortuneCard != null)
		{
			a_win = fortuneCard.Type == FortuneCard.FortuneType.Gain;
			a_lose = fortuneCard.Type == FortuneCard.FortuneType.Pain;
			return;
		}

		ModifierCard modifierCard = m_chosenCard as ModifierCard;

		if (modifierCard != null)
		{
			a_win = (modifierCard.Type == ModifierCard.ModifierType.Blessing);
			a_lose = (modifierCard.Type == ModifierCard.ModifierType.Curse);
			return;
		}

		MonsterCard monsterCard = m_chosenCard as MonsterCard;

		if (monsterCard != null)
		{
			a_win = (monsterCard.Team == TeamType.Player);
			a_lose = !a_win;
			return;
		}

		EquipmentCard equipmentCard = m_chosenCard as EquipmentCard;

		if (equipmentCard != null)
		{
			a_win = true;
			a_lose = false;
			return;
		}

		a_win = m_chosenCard.Rarity == CardRarity.Platinum;
		a_lose = m_chosenCard.Rarity == CardRarity.Brimstone;
	}

	/// <summary>
	/// Complete1 and Complete2 chain like the setup events. CompleteComplete runs analytics and
	/// OnCompleted only when a card was chosen, then calls EndAction(true).
	/// </summary>
	private void Complete1()
	{
		EventManager.Trigger<CardEventWheelComplete>(Agent.Make(m_chosenCard), (a) => { Complete2(); });
	}

	private void Complete2()
	{
		EventManager.Trigger<SimpleEventWheelComplete>(Agent.Make(m_chosenCard), (a) => { CompleteComplete(); });
	}

	private void CompleteComplete()
	{
		if (m_chosenCard != null)
		{
			Analytics.PostWheelComplete(this);

			if (OnCompleted != null)
			{
				OnCompleted(this);
			}
		}

		EndAction(true);
	}

	/// <summary>
	/// Option 0 nudges by +1, option 2 by -1, and option 1 cancels into the exit path; each closes
	/// the dialogue before acting.
	/// </summary>
	private void PromptNudge()
	{
		Action<Dialogue> nudgeLeft = delegate (Dialogue d)
		{
			d.Close();
			Nudge(1);
		};

		Action<Dialogue> nudgeRight = delegate (Dialogue d)
		{
			d.Close();
			Nudge(-1);
		};

		Action<Dialogue> cancel = delegate (Dialogue d)
		{
			d.Close();
			OnCancelNudge();
		};

		Dialogue wheelPromptDiag = Dialogue.Show(m_wheel.NudgePromptDialoguePrefab);

		wheelPromptDiag.SetOptionAction(0, () =>
		{
			nudgeLeft(wheelPromptDiag);
		});

		wheelPromptDiag.SetOptionAction(1, () =>
		{
			cancel(wheelPromptDiag);
		});

		wheelPromptDiag.SetOptionAction(2, () =>
		{
			nudgeRight(wheelPromptDiag);
		});
	}

	/// <summary>
	/// C# % keeps the dividend's sign, so a negative result is wrapped manually, e.g. 8 segments,
	/// index 0, amount -1 gives -1, which becomes 7; index 7 plus 1 gives 0.
	/// </summary>
	private void Nudge(int a_amount)
	{
		int currentIndex = m_wheel.GetCurrentIndex();
		int targetIndex = (currentIndex + a_amount) % m_wheel.Segments.Count;

		if (targetIndex < 0)
		{
			targetIndex = m_wheel.Segments.Count + targetIndex;
		}

		m_wheel.OnSpinComplete += EvaluateNudge;
		m_wheel.GoToSegment(targetIndex);
	}

	/// <summary>
	/// Unlike EvaluateSpin, this uses the segment without a null check and returns to CommenceNudge
	/// for the next decision.
	/// </summary>
	private void EvaluateNudge(WheelOfFortune.CardSegment a_segment)
	{
		TriggerEffect("wheel_spin_finish");

		m_wheel.OnSpinComplete -= EvaluateNudge;
		m_chosenCard = a_segment.card;
		m_resultSegmentIdVar.value = a_segment.Id;

		CommenceNudge();
	}

	/// <summary>
	/// Yields only the configured action tasks, in chosen, remaining, exit order.
	/// </summary>
	public IEnumerable<Task> Tasks
	{
		get
		{
			if (m_chosenActionTask != null)
			{
				yield return m_chosenActionTask;
			}

			if (m_remainingActionTask != null)
			{
				yield return m_remainingActionTask;
			}

			if (m_exitActionTask != null)
			{
				yield return m_exitActionTask;
			}
		}
	}

	private void TriggerEffect(string a_effect)
	{
		CardTableManager.Instance.EncounterPanel.TriggerEffect(a_effect);
	}

	public string Title
	{
		get
		{
			return "Wheel";
		}
	}

	/// <summary>
	/// The task reports the single Wheel keyword.
	/// </summary>
	public IEnumerable<Keyword> Keywords
	{
		get
		{
			yield return Keyword.Wheel;
		}
	}
}
