/*
 * Creates the encounter's shop with buy and sell multipliers from the blackboard, both defaulting
 * to 1.0, and ends in the same frame.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;

[Category("Shop")]
[Name("Begin Shop")]
public class ShopTask : ActionTask
{
    [SerializeField][HideInInspector]
    public BBParameter<float> m_buyMultiplier = new BBParameter<float>(1.0f);
    [SerializeField][HideInInspector]
    public BBParameter<float> m_sellMultiplier = new BBParameter<float>(1.0f);

    protected override void OnExecute()
    {
        // The multipliers are taken from the blackboard parameters at the moment the shop is
        // created.
        Shop.ShopData shopData = new Shop.ShopData()
        {
            BuyMultiplier = m_buyMultiplier,
            SellMultiplier = m_sellMultiplier,
        };
        Encounter.Instance.CreateShop(shopData);

        EndAction();
    }
}
