using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop of an encounter as its tasks run it: Begin Shop, Set State and Transact Card.
/// </summary>
public class ShopTests
{
    static EquipmentCard PricedCard(string a_id, int a_gold)
    {
        return AdventureScene.CardPrefab<EquipmentCard>(a_id, card =>
            TestEngine.Set(card, "m_prices", new System.Collections.Generic.List<EquipmentCard.Price> { new EquipmentCard.Price { Currency = ShopState.ShopCurrency.Gold, Amount = a_gold } }));
    }

    [Fact]
    public void ShopSellsForTheBuyMultipleRoundedUpWhileThePlayerHasTheGoldAndBuysBackRoundedDown()
    {
        TestEngine.Fresh();
        AdventureScene.CardManagers();
        Player player = AdventureScene.Player();
        player.Gold.Init(10);
        EquipmentCard sword = PricedCard("sword", 5);
        EquipmentCard shield = PricedCard("shield", 3);

        // The shop's interface holds its buy and sell states.
        GameObject ui = SceneLoader.Root("UIShop");
        SceneLoader.Add<UIShop>(ui);
        ShopState buying = SceneLoader.Add<ShopState>(ui, "Buy");
        ShopState selling = SceneLoader.Add<ShopState>(ui, "Sell");
        SceneLoader.Set(selling, "m_type", ShopState.StateType.Sell);
        SceneLoader.Load();

        Encounter encounter = AdventureScene.Create<Encounter>("Encounter");
        Encounter.EncounterStack.Push(encounter);
        try
        {
            Blackboard blackboard = AdventureScene.Create<Blackboard>("Encounter board");
            ShopTask begin = new ShopTask();
            begin.m_buyMultiplier = new BBParameter<float>(1.5f);
            begin.m_sellMultiplier = new BBParameter<float>(0.5f);
            Assert.Equal(NodeCanvas.Status.Success, begin.ExecuteAction(Agent.Null, blackboard, null));
            Shop shop = encounter.Shop;
            Assert.Same(buying, shop.ActiveState);
            Assert.Same(buying.ButtonText, shop.GetButtonText());

            Assert.True(shop.CanTransact(sword));
            ShopTransactCardTask transact = new ShopTransactCardTask();
            Assert.Equal(NodeCanvas.Status.Success, transact.ExecuteAction(Agent.Make(sword), blackboard, null));
            Assert.Equal(2, player.Gold.Get());
            Assert.False(shop.CanTransact(shield));

            ShopSetStateTask sell = new ShopSetStateTask();
            sell.m_stateType = ShopState.StateType.Sell;
            Assert.Equal(NodeCanvas.Status.Success, sell.ExecuteAction(Agent.Null, blackboard, null));
            Assert.Same(selling, shop.ActiveState);
            Assert.Same(selling.NavbarText, shop.GetNavbarText());
            Assert.True(shop.CanTransact(shield));
            Assert.False(shop.CanTransact(null));
            transact.ResetStatus();
            Assert.Equal(NodeCanvas.Status.Success, transact.ExecuteAction(Agent.Make(sword), blackboard, null));
            Assert.Equal(4, player.Gold.Get());
        }
        finally
        {
            Encounter.EncounterStack.Clear();
        }
    }
}
