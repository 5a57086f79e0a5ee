/*
 * Runs a shard bet, win or loss chosen on the blackboard as a coroutine, and ends the action when
 * that finishes. Betting uses the current encounter card. Losing hands completion to the shard
 * manager through a callback. Winning either settles the bet or gives a shard to an equipment card
 * the player holds, depending on the agent card. Equipped and reserve cards are matched to the
 * agent by card data id.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;

[Category("Shards")]
[Name("Bet-Win-Lose Shards")]
public class ShardTask : ActionTaskCard
{
    public enum Action
    {
        Bet,
        Win,
        Lose,
    }

    /// <summary>
    /// When set, a win on an equipment card with no equipped match can fall back to a matching card
    /// in the reserve.
    /// </summary>
    [SerializeField] [HideInInspector] public bool m_allowReserved;
    [SerializeField] [HideInInspector] public BBParameter<Action> m_shardAction = new BBParameter<Action>();

    protected override string info
    {
        get
        {
            string result = base.info;
            // Shown as "this" when no agent card is bound, otherwise as the agent's id.
            string target = agentObject == null ? "this" : agentObject.Id;

            result = result +"\n"+ m_shardAction + " shard on " + target;
            return result;
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();

        // An unset action ends at once; otherwise EndAction is left to the coroutine that the case
        // starts.
        if (!m_shardAction.isNull)
        {
            switch (m_shardAction.value)
            {
                case Action.Bet:
                    StartCoroutine(BetShard());
                    break;
                case Action.Lose:
                    StartCoroutine(LoseShard());
                    break;
                case Action.Win:
                    StartCoroutine(WinShard());
                    break;
            }
        }
        else
        {
            EndAction();
        }
    }

    IEnumerator BetShard()
    {
        ShardManager shardManager = ShardManager.Instance;
        Card card = Encounter.Instance.Card;
        ShardType shardType = card.ShardType;
        // Cards without a shard type skip the bet and go straight to completion.
        if (shardType)
        {
            yield return StartCoroutine(ShardManager.Instance.PlaceAndWaitForBet(card));
        }

        // Waits one more frame before completing.
        yield return null;

        OnActionComplete();
    }

    IEnumerator LoseShard()
    {
        // OnActionComplete is passed as the manager's callback, so the action ends only when the
        // manager calls it, not when this coroutine returns.
        yield return StartCoroutine(ShardManager.Instance.LoseBet(OnActionComplete));
    }

    IEnumerator WinShard()
    {
        // Without an agent card, the bet is won directly.
        if (agentObject != null && agentObject.IsNull == false)
        {
            Card card = agentObject.Resolve();
            EncounterCard encounterCard = card as EncounterCard;
            // An encounter card whose shard type matches the current bet wins the bet; any other
            // card is tried as equipment.
            if (encounterCard != null && encounterCard.ShardType != null && ShardManager.Instance.MatchesBetType(encounterCard))
            {
                yield return StartCoroutine(ShardManager.Instance.WinBet());
            }
            else
            {
                EquipmentCard equipmentCard = card as EquipmentCard;
                if (equipmentCard != null && ShardManager.CanGiveShard(equipmentCard, ProfileManager.Instance.Profile))
                {
                    // At first, only a matching equipped copy whose IsEquipped is true counts.
                    bool cardInEquipped = false;
                    EquipmentCard equippedCard = GetEquippedCard(equipmentCard.CardData.Id);
                    if (equippedCard != null)
                    {
                        cardInEquipped = equippedCard != null && equippedCard.IsEquipped;
                    }

                    if (m_allowReserved && !cardInEquipped)
                    {
                        equippedCard = GetReservedCard(equipmentCard.CardData.Id);
                        if (equippedCard != null)
                        {
                            cardInEquipped = equippedCard != null;
                        }
                    }
                              
                    // If neither search found a usable copy, no shard is given, but the action
                    // still completes below.
                    if (cardInEquipped)
                    {
                        yield return StartCoroutine(ShardManager.Instance.WinEquippedShard(equippedCard));
                    }
                }
            }
        }
        else
        {
            yield return StartCoroutine(ShardManager.Instance.WinBet());
        }

        OnActionComplete();
    }

    private void OnActionComplete()
    {
        EndAction();
    }

    /// <summary>
    /// Returns the first equipped card with the given id, or null; GetReservedCard does the same
    /// over the reserve.
    /// </summary>
    EquipmentCard GetEquippedCard(string a_id)
    {
        foreach (EquipmentCard card in Player.Instance.InventoryData.EquippedCards)
        {
            if (card.CardData.Id == a_id)
            {
                return card;
            }
        }

        return null;
    }

    EquipmentCard GetReservedCard(string a_id)
    {
        foreach (EquipmentCard card in Player.Instance.InventoryData.Reserve)
        {
            if (card.CardData.Id == a_id)
            {
                return card;
            }
        }

        return null;
    }
}
