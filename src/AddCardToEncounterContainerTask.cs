/*
 * Graph action that activates its card. For an encounter card, any pending token bet and then any
 * shard bet is lost first, and each time the whole step runs again from the start. If the graph
 * belongs to an encounter card and this task sits on a node with no outgoing connections, that
 * encounter card is returned before activating. Equipped equipment is not activated; any other
 * card uses the config whose type matches the card's activation type, and the action ends when
 * activation reports back.
 */
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Activate Card")]
[Category("Card")]
public class AddCardToEncounterContainerTask : ActionTaskCard
{
	[SerializeField]
	[HideInInspector]
	[IncludeParseVariables]
	public List<CardActivationConfig> m_configs = new List<CardActivationConfig>();

	public override IEnumerable<string> IconNames
	{
		get
		{
			yield return "task_activate";
		}
	}

	protected override string info
	{
		get
		{
			string cardName = "Card";
			if (OverrideAgent != null)
			{
				cardName = OverrideAgent.ToString();
			}
			return string.Format("Activate {0}", cardName);
		}
	}

	protected override void OnExecute()
	{
		Card card = Card;
		if (card != null)
		{
			if (card is EncounterCard)
			{
				// OnExecute is passed as the coroutine callback, so after the bet is lost
				// execution restarts and the remaining checks run again.
				if (TokenManager.Instance.HasBet)
				{
					StartCoroutine(TokenManager.Instance.LoseBet(OnExecute));
					return;
				}
				if (ShardManager.Instance.HasBet)
				{
					StartCoroutine(ShardManager.Instance.LoseBet(OnExecute));
					return;
				}
				EncounterCard encounterCard = CardProcessor.GetOwnerCard(ownerSystem) as EncounterCard;
				if (encounterCard != null)
				{
					ITaskAssignable taskAssignable = node as ITaskAssignable;
					// This task counts as ending the graph only when it is the node's own task or
					// one of the tasks a task holder on that node contains, and the node has no
					// outgoing connections.
					if (taskAssignable != null && node.outConnections.Count == 0)
					{
						bool endsGraph = false;
						if (taskAssignable.task == this)
						{
							endsGraph = true;
						}
						else
						{
							ITaskHolder taskHolder = taskAssignable.task as ITaskHolder;
							if (taskHolder != null && taskHolder.Tasks.Contains(this))
							{
								endsGraph = true;
							}
						}
						if (endsGraph)
						{
							encounterCard.Return(null);
						}
					}
				}
			}
			if (CanActivate(card))
			{
				// FirstOrDefault yields null when no listed config has the card's activation
				// config type.
				CardActivationConfig activation = m_configs.FirstOrDefault((CardActivationConfig c) => c.GetType() == card.ActivationConfigType);
				Card.Activate(card, activation, CardProcessor.GetOwner<ITaskSystem>(ownerSystem), OnComplete);
			}
			else
			{
				EndAction();
			}
		}
		else
		{
			EndAction();
		}
	}

	private bool CanActivate(Card a_card)
	{
		// An equipment card already in the player's inventory is skipped, and the action ends
		// without activating it.
		if (a_card is EquipmentCard && Inventory.IsEquipped(Player.Instance.InventoryData, a_card as EquipmentCard))
		{
			return false;
		}
		return true;
	}

	private void OnComplete(Card a_card)
	{
		EndAction();
	}
}
