/*
 * Shows a list of cards in the 3D card-choice UI and lets the player pick them one at a time.
 * Picking stops when the count reaches m_requiredCards, when no cards are left, or when the player
 * backs out. Each click either opens a zoom view to confirm the card or takes it at once. A taken
 * card is given to the nested action task as its agent, or, with no task, dealt to the display
 * container. m_cardChoice and m_choiceCounter carry state between these UI callbacks until
 * OnChoicesComplete records the unpicked cards and ends the action.
 */
using NodeCanvas.Framework;
using System.Collections.Generic;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Display Cards")]
[Category("Card")]
public class DisplayCardsTask : ActionTask, ITaskHolder, ICardHolder
{
	[SerializeField, HideInInspector]
	public BBParameter<int> m_requiredCards = null;
	[SerializeField, HideInInspector]
	public ActionTaskCard m_chosenActionTask = null;
	[SerializeField, HideInInspector]
	public string m_text = null;
	/// <summary>
	/// Set in OnExecute only when there are cards to show. Every later callback reads it.
	/// </summary>
	private CardChoice m_cardChoice = null;
	/// <summary>
	/// Counts picks in the current run. OnChoicesComplete sets it back to 0, so the next run starts
	/// fresh.
	/// </summary>
	private int m_choiceCounter = 0;
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_cards = new BBParameter<List<CardLink>>();
	/// <summary>
	/// When true, the source list is emptied after the choice ends, so the same cards are not shown
	/// again.
	/// </summary>
	[SerializeField, HideInInspector]
	public bool m_clearList = true;
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_selectedCards = new BBParameter<List<CardLink>>();
	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_remainingCards = new BBParameter<List<CardLink>>();
	[SerializeField, HideInInspector]
	public BBParameter<bool> m_allowBack = new BBParameter<bool>();
	[SerializeField, HideInInspector]
	public StringLink m_promptText = new StringLink();
	[SerializeField, HideInInspector]
	public BBParameter<bool> m_clearExistingCards = new BBParameter<bool>();
	[SerializeField, HideInInspector]
	public BBParameter<bool> m_skipZoom = new BBParameter<bool>();
	[SerializeField, HideInInspector]
	public BBParameter<float> m_autoContinueTime = new BBParameter<float>();
	
	public override IEnumerable<string> IconNames
	{
		get
		{
			yield return "task_displaycards";
		}
	}
	
	protected override string info
	{
		get
		{
			string secondaryInfo = string.Empty;
			if (m_chosenActionTask != null)
			{
				// Gives "||" while the nested task is paused, "►" while it runs, and nothing
				// otherwise.
				string pauseText = (!m_chosenActionTask.isPaused) ? (!m_chosenActionTask.isRunning) ? string.Empty : "► " : "<b>||</b> ";
				secondaryInfo = string.Format("Do <b>{0}</b> on chosen cards", pauseText + m_chosenActionTask.summaryInfo);
			}
			string mainInfo = string.Format("Display Cards {0}\nStore selected cards in {1}\nStore remaining cards in {2}", m_cards, m_selectedCards, m_remainingCards);
			return string.Format("{0}\n{1}", mainInfo, secondaryInfo);
		}
	}

	protected override void OnExecute()
	{
		// With a null or empty list no UI opens, and the action ends at once.
		if (m_cards.value != null && m_cards.value.Count > 0)
		{
			m_cardChoice = UI3D.Instance.CardChoice;

			IStringLibraryOwner libraryOwner = ownerSystem as IStringLibraryOwner;
			StringLibrary stringLibrary = null;
			if (libraryOwner != null)
			{
				// The UI library is nested only when it is a different library. OnChoicesComplete
				// removes it under the same check, which keeps adding and removing paired.
				if (libraryOwner.StringLibrary != UIManager.StringLibrary)
				{
					libraryOwner.StringLibrary.AddNestedLibrary(UIManager.StringLibrary);
				}
				
				stringLibrary = libraryOwner.StringLibrary;
			}

			System.Action<UISelectable> cancelAction = null;
			IStringLibraryReader cancelText = null;

			// Without back enabled, both cancel paths stay null. With it, cancelling ends the
			// choice and keeps the cards picked so far.
			if (m_allowBack.value)
			{
				cancelAction = (s) =>
				{
					OnChoicesComplete();
				};

				cancelText = UIStrings.Instance.Back;
			}

			CardChoice.ChoiceData data = new CardChoice.ChoiceData()
			{
				text = m_promptText,
				cards = new List<Card>(m_cards.value.Resolve<CardLink, Card>()),
				continueAction = OnCardChoiceClicked,
				cancelAction = cancelAction,
				cancelText = cancelText,
				fallthroughCancelAction = cancelAction,
				fallthroughCancelText = cancelText,
				clearExistingCards = m_clearExistingCards.value,
				contextStringLibrary = stringLibrary,
				autoContinueTime = m_autoContinueTime.value
			};

			m_cardChoice.SetupChoice(data);
		}
		else
		{
			EndAction();
		}
	}

	private void OnCardChoiceClicked(UISelectable a_selectable)
	{
		Card card = a_selectable.GetComponent<Card>();

		if (card != null)
		{
			UI3D.Instance.DarkenStrip(true);
			Player.Instance.SeeCard(card);

			if (m_skipZoom.value == true)
			{
				OnCardChosen(card);
			}
			else
			{
				// Only equipment and modifier cards fill the info panel at click time. For other
				// cards it is filled through the zoom data.
				if (card is EquipmentCard || card is ModifierCard)
				{
					UI2D.Instance.NewCardInfoPanel.Set(card, 0.0f);
				}

				// The clicked card cannot be selected again while its zoom view is open.
				UISelection.BlockSelection(a_selectable);
				IStringLibraryOwner libraryOwner = ownerSystem as IStringLibraryOwner;
				StringLibrary stringLibrary = null;
				if (libraryOwner != null)
				{
					stringLibrary = libraryOwner.StringLibrary;
				}
				
				CardZoom.ZoomData data = new CardZoom.ZoomData()
				{
					Card = card,
					ConfirmAction = OnCardChosen,
					ConfirmText = UIStrings.Instance.Continue,
					CancelAction = OnZoomCancel,
					CancelText = UIStrings.Instance.Back,
					TitleText = m_promptText,
					InfoPanel = GetInfoPanel(card),
					contextStringLibrary = stringLibrary
				};

				UI3D.Instance.CardZoom.Zoom(data);
			}
		}
	}
	
	private CardInfoPanel GetInfoPanel(Card a_card)
	{
		if (a_card is CustomisationCard)
		{
			// No specific info panel for now, so display nothing
			return null;
		}
		else if (a_card is FortuneCard)
		{
			// No info panel for fortune cards
			return null;
		}
		
		return UI2D.Instance.NewCardInfoPanel;
	}

	private void OnCardChosen(Card a_card)
	{
		UI2D.Instance.NewCardInfoPanel.Set(null, 0.0f);

		if (m_selectedCards.value != null)
		{
			// Inserting at 0 keeps the most recent pick first in the list.
			m_selectedCards.value.Insert(0, new CardLink(a_card));
		}

		m_choiceCounter++;
		UISelection.BlockSelection(a_card.Selectable);

		if (m_chosenActionTask != null)
		{
			// The status is reset so that the same task instance can run again for each picked
			// card.
			m_chosenActionTask.ResetStatus();
			m_chosenActionTask.ExecuteAction(Agent.Make(a_card), blackboard, nestedBlackboards, (b) =>
			{
				Next();
			});
		}
		else
		{
			Card.Deal(a_card, DeckManager.Instance.DisplayContainer, (Card c, CardContainer cc) =>
			{
				Next();
			});
		}
	}
	
	private void Next()
	{
		CardContainer selectedCardContainer = m_cardChoice.Container;
		
		// With m_requiredCards of 2, the first pick gives 1 and the choice goes on, and the second
		// gives 2 and it ends. It also ends early once the container is empty.
		bool choicesComplete = m_choiceCounter >= m_requiredCards;
		if (choicesComplete == true || selectedCardContainer.Cards.Count == 0)
		{
			OnChoicesComplete();
		}
		else
		{
			// Unlock the confirm and cancel buttons
			UISelectableGroup confirmCancelButtons = m_cardChoice.SelectableGroup;
			UISelection.UnlockGroup(confirmCancelButtons);
			UISelection.BlockSelection(confirmCancelButtons);

			// Clear current selection history
			m_cardChoice.Container.SelectableGroup.ClearHistory();
			
			// Set next card to select
			int index = Mathf.Min(selectedCardContainer.Cards.Count - 1, selectedCardContainer.LastRemovedIndex);
			m_cardChoice.Container.SelectableGroup.DefaultSelectable = selectedCardContainer.Cards[index].Selectable;
			
			m_cardChoice.Browser.Layout.CardCount = selectedCardContainer.Cards.Count;
			
			// Begin the next card select state
			m_cardChoice.Container.RepositionCards(SelectNextCard);			
		}

		UI3D.Instance.DarkenStrip(false);
	}
	
	private void SelectNextCard()
	{
		UISelectableGroup confirmCancelButtons = m_cardChoice.SelectableGroup;
		UISelection.UnlockGroup(confirmCancelButtons);	
		
		// The buttons are locked only if the card group actually took focus.
		if (UISelection.TrySetGroup(m_cardChoice.Container.SelectableGroup, false) == true)
		{
			UISelection.LockGroup(confirmCancelButtons, confirmCancelButtons);
		}
	}
	
	private void OnZoomCancel(Card a_card)
	{
		UI2D.Instance.NewCardInfoPanel.Set(null, 0.0f);
		// The card goes back to the slot it was taken from, so the order is kept.
		Card.Deal(a_card, m_cardChoice.Container, m_cardChoice.Container.LastRemovedIndex);

		UISelectable selectable = a_card.Selectable;

		// Manually override card selection group
		bool temp = selectable.SelectableInMotion;
		// The in-motion flag is raised only for the group switch below and then restored to its
		// earlier value.
		selectable.SelectableInMotion = true;

		UISelectableGroup confirmCancelButtons = m_cardChoice.SelectableGroup;
		UISelection.UnlockHoveredObject(confirmCancelButtons);
		UISelection.UnlockGroup(confirmCancelButtons);

		if (UISelection.TrySetGroup(m_cardChoice.Container.SelectableGroup, false) == true)
		{
			// Block the confirm and cancel group until it is needed
			UISelection.LockGroup(confirmCancelButtons, confirmCancelButtons);
		}

		selectable.SelectableInMotion = temp;

		UI3D.Instance.DarkenStrip(false);
	}

	private void OnChoicesComplete()
	{
		// Block all card selections
		UISelection.BlockSelection(m_cardChoice.Container.SelectableGroup);

		// The list returned holds the cards left unpicked. They are appended to m_remainingCards,
		// which is not cleared first.
		List<Card> remainingCards = m_cardChoice.EndChoice(true);

		Card[] array = remainingCards.ToArray();

		if (m_remainingCards.value != null)
		{
			for (int i = 0; i < array.Length; ++i)
			{
				m_remainingCards.value.Add(new CardLink(array[i]));
			}
		}

		IStringLibraryOwner libraryOwner = ownerSystem as IStringLibraryOwner;
		if (libraryOwner != null && libraryOwner.StringLibrary != UIManager.StringLibrary)
		{
			// This undoes the nesting done in OnExecute.
			libraryOwner.StringLibrary.RemoveNestedLibtrary(UIManager.StringLibrary);
		}

		EndAction();
		m_choiceCounter = 0;
		
		if (m_clearList)
		{
			m_cards.value.Clear();
		}
	}

	/// <summary>
	/// Exposes the nested action task so that it can be reached through this task.
	/// </summary>
	public IEnumerable<Task> Tasks
	{
		get
		{
			if (m_chosenActionTask != null)
			{
				yield return m_chosenActionTask;
			}
		}
	}
	
	public override string Validate()
	{
		// Adds no checks of its own and returns the base result as it is.
		string error = base.Validate();

		return error;
	}

	public IEnumerable<Card> GetCards()
	{
		// Yields only when the list is set directly on the task and not bound to the blackboard.
		// Links that no longer resolve are skipped.
		if (!m_cards.useBlackboard && m_cards.value != null)
		{
			for (int i = 0; i < m_cards.value.Count; ++i)
			{
				Card linkedCard = m_cards.value[i].Resolve();
				if (linkedCard != null)
				{
					yield return linkedCard;
				}
			}
		}
	}
}
