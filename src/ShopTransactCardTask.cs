/*
 * Applies the current shop's transaction to the agent card and ends once the shop reports
 * completion through the callback.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;

[Category("Shop")]
[Name("Transact Card")]
public class ShopTransactCardTask : ActionTaskCard
{
    protected override string info
    {
        get
        {
            return "Apply Transaction to " + agentInfo;
        }
    }

    protected override void OnExecute()
    {
        // A card that is not purchasable ends the action at once with no transaction.
        IPurchasable purchaseable = Card as IPurchasable;
        if (purchaseable != null)
        {
            Encounter.Instance.Shop.ApplyTransaction(purchaseable, OnTransactionComplete);
        }
        else
        {
            OnTransactionComplete();
        }
    }

    private void OnTransactionComplete()
    {
        EndAction();
    }
}
