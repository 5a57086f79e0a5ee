using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

/// <summary>
/// A shop met on the map: its encounter lays out its stock under the shop's prices, and the card
/// the player picks and confirms is paid for at its price.
/// </summary>
public class ShopTests
{
    private static EquipmentCard EquipmentPrefab(string a_id, int a_gold)
    {
        WeaponRef weapon = AdventureScene.Prefab<WeaponRef>(a_id + " ref");
        return CardTableScene.CardPrefab<EquipmentCard>(a_id, card =>
        {
            TestEngine.Set(card, "m_equipment", weapon);
            TestEngine.Set(card, "m_prices", new List<EquipmentCard.Price> { new EquipmentCard.Price { Currency = ShopState.ShopCurrency.Gold, Amount = a_gold } });
        });
    }

    private static T Node<T>(EncounterTree a_tree, ActionTask a_task) where T : ActionNode
    {
        T node = a_tree.AddNode<T>();
        node.m_action = a_task;
        return node;
    }

    /// <summary>
    /// The merchant's encounter, in its bundle: it makes a card of each of a_stock, opens a shop
    /// that sells at half as much again, lets the player browse the stock and sells the card
    /// chosen.
    /// </summary>
    private static void Merchant(params Card[] a_stock)
    {
        EncounterTree tree = (EncounterTree)ScriptableObject.CreateInstance(typeof(EncounterTree));
        List<ActionNode> nodes = new List<ActionNode>();
        foreach (Card card in a_stock)
        {
            InstantiateCardTask make = new InstantiateCardTask();
            make.overrideAgent = new BBParameter<object>(new CardLink(card));
            make.m_storeInList = new BBParameter<List<CardLink>> { name = "stock" };
            nodes.Add(Node<ActionNode>(tree, make));
        }
        ShopTask shop = new ShopTask();
        shop.m_buyMultiplier = new BBParameter<float>(1.5f);
        nodes.Add(Node<ActionNode>(tree, shop));
        ShopCardBrowserTask browse = new ShopCardBrowserTask();
        browse.m_stock = new BBParameter<List<CardLink>> { name = "stock" };
        browse.m_selectedCard = new BBParameter<CardLink> { name = "chosen" };
        nodes.Add(Node<ActionNode>(tree, browse));
        ShopTransactCardTask sell = new ShopTransactCardTask();
        sell.overrideAgent = new BBParameter<object> { name = "chosen" };
        nodes.Add(Node<ActionNode>(tree, sell));
        for (int i = 1; i < nodes.Count; i++)
        {
            tree.ConnectNodes(nodes[i - 1], nodes[i]);
        }

        GameObject prefab = SceneLoader.Prefab("Merchant");
        Encounter encounter = SceneLoader.Add<Encounter>(prefab);
        SceneLoader.Set(encounter, "m_id", "merchant");
        encounter.graph = tree;
        SceneLoader.Add<LocalStringLibrary>(prefab);
        Blackboard blackboard = SceneLoader.Add<Blackboard>(prefab);
        blackboard.SetValue("stock", new List<CardLink>());
        blackboard.AddVariable("chosen", typeof(CardLink));
        SceneLoader.Load();
        CardTableScene.Bundle("encounters", "Merchant", prefab);
    }

    [Fact]
    public void AShopMetOnTheMapShowsItsPricesAndSellsTheCardChosenAtItsPrice()
    {
        ProfileData profile = new ProfileData();
        profile.ChallengeData.Add(new ChallengeData { Id = "first", TimesAttempted = 1 });
        SaveData run = CardTableScene.SavedRun(profile);
        run.PlayerData.Gold = 10;
        run.ChallengeSaveData.DungeonData.DungeonLevelData[0].MapLayoutData.SlotData[1].CardData.Add(new EncounterCardData { Id = "merchant" });
        CardTableScene.Fresh(CardTableScene.Collection(profile));
        CardTableScene.ChallengeSet(CardTableScene.ChallengeCardPrefab("first"));
        EquipmentCard sword = EquipmentPrefab("sword", 4);
        EquipmentCard shield = EquipmentPrefab("shield", 3);
        Merchant(sword, shield);
        CardTableScene.EncounterCardPrefab("merchant", c => TestEngine.Set(c, "m_encounter", "encounters:Merchant"));

        CardTableScene.Boot();
        CardTableScene.Choose("Continue");
        CardTableScene.RunUntil(CardTableScene.OnTheMap, 30f);

        // The player goes to the merchant's slot (the first key shows the hover on it): the shop
        // lays out its stock, each card under its price.
        MapLayoutSlot merchantSlot = Map.Instance.MapLayout.GetSlot(1, 0);
        CardTableScene.RunUntil(() => merchantSlot.Selectable.IsValid);
        RunScene.Choose(merchantSlot.Selectable, InControl.Key.D);
        CardChoice choice = UI3D.Instance.CardChoice;
        CardTableScene.RunUntil(() => UIShop.Instance.GetComponentsInChildren<UILabel>().Length == 2, 30f);
        Assert.Equal(new[] { "5", "6" }, UIShop.Instance.GetComponentsInChildren<UILabel>().Select(l => l.text).OrderBy(t => t));

        // The sword is examined, then confirmed (in the row, then in the zoom, the first key shows
        // the hover on it): it costs 6 of the 10 gold.
        Card chosen = choice.Container.Cards.First(c => c.CardData.Id == "sword");
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        CardTableScene.RunUntil(() => selection.SelectedGroup == choice.Container.SelectableGroup && !selection.IsBlocked && chosen.Selectable.IsValid);
        RunScene.Choose(chosen.Selectable, InControl.Key.D);
        CardTableScene.RunUntil(() => selection.SelectedGroup == UI3D.Instance.CardZoom.Container.SelectableGroup && !selection.IsBlocked && chosen.Selectable.IsValid);
        RunScene.Choose(chosen.Selectable, InControl.Key.D);
        CardTableScene.RunUntil(() => Encounter.Instance == null, 30f);
        Assert.Equal(4, Player.Instance.Gold.Get());
    }
}
