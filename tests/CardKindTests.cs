using System.Collections.Generic;
using Fentera.Data;
using NodeCanvas.Framework;
using ParadoxNotion;
using UnityEngine;
using Xunit;

/// <summary>
/// What each kind of card adds to a card: equipment cards' equipping, scratch stats and the
/// counts kept from a fight, fortune cards' texts.
/// </summary>
public class CardKindTests
{
    /// <summary>An equipment card prefab naming an equipment prefab of type T.</summary>
    private static EquipmentCard EquipmentPrefab<T>(string a_id, System.Action<T> a_equipmentFields = null, int a_requiredFame = 0) where T : EquipmentRef
    {
        // The equipment prefab takes the card's id with "Ref" added, so the two prefabs never
        // share a name.
        T equipment = EngineLoop.CreatePrefab(a_id + "Ref").AddComponent<T>();
        if (a_equipmentFields != null)
        {
            // The caller's fields are set on the equipment before the card prefab names it, so
            // every card built from the prefab starts from these values.
            a_equipmentFields(equipment);
        }
        return CardFixture.Prefab<EquipmentCard>(a_id, c =>
        {
            TestEngine.Set(c, "m_equipment", equipment);
            // A required fame of 0, the default here, leaves the fame check with nothing to block.
            TestEngine.Set(c, "m_requiredFame", a_requiredFame);
        });
    }

    /// <summary>A fortune card prefab whose fortune's task, a_task, is kept serialized as the editor saves it.</summary>
    internal static FortuneCard FortunePrefab(string a_id, FortuneCard.FortuneType a_type, ActionTask a_task)
    {
        return CardFixture.Prefab<FortuneCard>(a_id, c =>
        {
            TestEngine.Set(c, "m_type", a_type);
            // The fortune keeps its task only as the serialized string, so the card reaches the
            // task through the same path as a saved asset.
            TestEngine.Set(c.gameObject.AddComponent<Fortune>(), "m_actionTaskString", ParadoxNotion.Serialization.JSONSerializer.Serialize(typeof(ActionTask), a_task));
        });
    }

    private static void Run(ActionTask a_task, Card a_card)
    {
        // The task must succeed in this one call, on the card as agent, with no blackboard and no
        // callback.
        Assert.Equal(NodeCanvas.Status.Success, a_task.ExecuteAction(Agent.Make(a_card), null, null));
    }

    [Fact]
    public void EquipmentCardNeedsItsFameToBeEquippedAndIsEquippedOnlyWhileInItsSlot()
    {
        CardFixture.Setup();
        Player player = CardFixture.Player(10f);
        EquipmentCard prefab = EquipmentPrefab<ArmourRef>("plate", null, 5);
        CardContainer inventory = CardFixture.Container("Inventory", Vector3.zero);
        EquipmentCard plate = (EquipmentCard)Card.Create(prefab, inventory);
        EquipmentCard spare = (EquipmentCard)Card.Create(prefab, inventory);
        Inventory.Data data = player.InventoryData;

        // The new player's fame is below the 5 the prefab asks for.
        Assert.False(Inventory.CanEquip(data, plate));
        // Fame exactly equal to the requirement is enough.
        player.Fame.Set(5);
        Assert.True(Inventory.CanEquip(data, plate));
        Inventory.Equip(data, plate);

        Assert.True(plate.IsEquipped);
        // Equipping is held per card: a second card of the same prefab stays unequipped.
        Assert.False(spare.IsEquipped);
        // A card already in its slot cannot be equipped again.
        Assert.False(Inventory.CanEquip(data, plate));
        Inventory.Unequip(data, plate);
        Assert.False(plate.IsEquipped);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void FirstShieldCanBeEquippedWithNoLastShieldRecordedAndThenBecomesTheLastShield()
    {
        CardFixture.Setup();
        Player player = CardFixture.Player(10f);
        EquipmentCard prefab = EquipmentPrefab<ShieldRef>("buckler");
        CardContainer inventory = CardFixture.Container("Inventory", Vector3.zero);
        EquipmentCard buckler = (EquipmentCard)Card.Create(prefab, inventory);
        EquipmentCard spare = (EquipmentCard)Card.Create(prefab, inventory);
        Inventory.Data data = player.InventoryData;

        // With no last shield recorded yet, the first shield is still allowed.
        Assert.True(Inventory.CanEquip(data, buckler));
        Inventory.Equip(data, buckler);

        Assert.True(buckler.IsEquipped);
        Assert.Same(buckler, data.LastShield.Card);
        Assert.False(Inventory.CanEquip(data, buckler));
        // Only the card now in the slot is refused; another shield of the same prefab may still be
        // equipped.
        Assert.True(Inventory.CanEquip(data, spare));
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void EquipmentCardStatsStartFromTheEquipmentAndChangesLastUntilCleared()
    {
        CardFixture.Setup();
        Player player = CardFixture.Player(10f);
        EquipmentCard armourPrefab = EquipmentPrefab<ArmourRef>("plate", r => TestEngine.Set(r, "m_defenceValue", 3f));
        EquipmentCard artifactPrefab = EquipmentPrefab<ArtifactRef>("scarab", r => TestEngine.Set(r, "m_quantity", 2));
        CardContainer inventory = CardFixture.Container("Inventory", Vector3.zero);
        EquipmentCard plate = (EquipmentCard)Card.Create(armourPrefab, inventory);
        EquipmentCard other = (EquipmentCard)Card.Create(armourPrefab, inventory);
        EquipmentCard scarab = (EquipmentCard)Card.Create(artifactPrefab, inventory);
        Inventory.Equip(player.InventoryData, plate);
        Inventory.Equip(player.InventoryData, scarab);

        // Plate's defence goes from the equipment's 3 to 2.
        Run(new ModifyDefenceValue { m_value = new BBParameter<int> { value = -1 } }, plate);
        // The artifact has no defence of its own; the assertion below shows it still reads 0 after
        // this.
        Run(new ModifyDefenceValue { m_value = new BBParameter<int> { value = -1 } }, scarab);
        // The quantity goes from 2 to -1: it is not held at zero.
        Run(new ModifyArtifactQuantity { m_value = new BBParameter<int> { value = -3 } }, scarab);
        // Unequipping leaves the scratch stats as they are; plate still reads 2 below.
        Inventory.Unequip(player.InventoryData, plate);

        Assert.Equal(2f, plate.DefenceValue);
        // Scratch changes belong to one card; a card of the same prefab keeps the equipment's 3.
        Assert.Equal(3f, other.DefenceValue);
        Assert.Equal(-1, scarab.ArtifactQuantity);
        Assert.Equal(0f, scarab.DefenceValue);
        // Only clearing the scratch data returns plate to the equipment's value.
        plate.ClearScratchData();
        Assert.Equal(3f, plate.DefenceValue);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void DealingAnEquippedCardToADiscardPileIsReported()
    {
        CardFixture.Setup();
        Player player = CardFixture.Player(10f);
        EquipmentCard prefab = EquipmentPrefab<ArmourRef>("plate");
        CardContainer inventory = CardFixture.Container("Inventory", Vector3.zero);
        CardContainer discard = CardFixture.Container("EquipmentDiscard", Vector3.zero);
        // Both decks are wired so a discarded equipment card has its pile and its inventory to
        // leave.
        CardFixture.Decks("m_equipmentDiscardDeck", discard, "m_inventoryContainer", inventory);
        EquipmentCard plate = (EquipmentCard)Card.Create(prefab, inventory);
        EquipmentCard spare = (EquipmentCard)Card.Create(prefab, inventory);
        Inventory.Equip(player.InventoryData, plate);

        // Discarding a card that is not equipped logs nothing.
        Card.Discard(spare);
        Assert.Empty(CardFixture.Errors);
        // The equipped card still reaches the pile after spare, in order, but exactly one error is
        // logged for it.
        Card.Discard(plate);

        Assert.Equal(new List<Card> { spare, plate }, discard.Cards);
        Assert.Single(CardFixture.Errors);
    }

    [Fact]
    public void EquipmentCardMetaModifierAppliesAgainWhenTheCardIsEquippedAgain()
    {
        CardFixture.Setup();
        Player player = CardFixture.Player(10f);
        EquipmentCard prefab = EquipmentPrefab<ArmourRef>("plate", r => TestEngine.Set(r, "m_defenceValue", 3f));
        EquipmentCardMetaModifier modifier = prefab.gameObject.AddComponent<EquipmentCardMetaModifier>();
        // The modifier attaches when the card is equipped and detaches when it is unequipped.
        modifier.AttachEventBindings.Add(new Fentera.EventListener.EventBinding(typeof(Fentera.SimpleEventOnEquipmentCardEquipped), 0));
        modifier.DetachEventBindings.Add(new Fentera.EventListener.EventBinding(typeof(Fentera.SimpleEventOnEquipmentCardUnequipped), 0));
        ActionTask apply = new ModifyDefenceValue { m_value = new BBParameter<int> { value = -1 } };
        // As with fortunes, the apply task is stored serialized on the modifier.
        TestEngine.Set(modifier, "m_applyActionString", ParadoxNotion.Serialization.JSONSerializer.Serialize(typeof(ActionTask), apply));
        TestEngine.Set(prefab, "m_metaModifiers", new List<MetaModifier> { modifier });
        GameObject events = SceneLoader.Root("EventManager");
        SceneLoader.Add<Fentera.SimpleEventOnEquipmentCardEquipped>(events, "SimpleEventOnEquipmentCardEquipped");
        SceneLoader.Add<Fentera.SimpleEventOnEquipmentCardUnequipped>(events, "SimpleEventOnEquipmentCardUnequipped");
        SceneLoader.Add<Fentera.EventManager>(events);
        SceneLoader.Load();
        CardContainer inventory = CardFixture.Container("Inventory", Vector3.zero);
        EquipmentCard plate = (EquipmentCard)Card.Create(prefab, inventory);
        // One frame lets the new card start before it is equipped.
        EngineLoop.RunFrame();

        PlayerEquipment.Equip(plate, inventory, 0f);
        // The equip event needs frames to pass before the modifier applies.
        CardFixture.Run(0.1f);
        Assert.Equal(2f, plate.DefenceValue);
        PlayerEquipment.Unequip(plate, false, null);
        CardFixture.Run(0.1f);
        PlayerEquipment.Equip(plate, inventory, 0f);
        CardFixture.Run(0.1f);

        // Detaching does not undo the change, so the second equip takes 1 more off the 2: 3 - 1 -
        // 1 = 1.
        Assert.Equal(1f, plate.DefenceValue);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void FortuneCardTakesItsTextsFromItsFortuneTaskAndTheFortuneStrings()
    {
        CardFixture.Setup();
        CardFixture.Player(10f);
        GameObject stringsObject = new GameObject("FortuneStrings");
        // Kept inactive while the links are filled, so the library's Awake runs only on activation
        // at 184, with every link already set.
        stringsObject.SetActive(false);
        FortuneStringLibrary strings = stringsObject.AddComponent<FortuneStringLibrary>();
        foreach (string link in new[] { "m_gain", "m_pain", "m_operationAdd", "m_operationSubtract", "m_operationAddRatio", "m_operationSubtractRatio", "m_goldGain", "m_goldPain" })
        {
            // Each link's text is its own field name, which is why "m_goldPain" is the text
            // expected at 197.
            TestEngine.Set(strings, link, new StringLink(link));
        }
        stringsObject.SetActive(true);
        SetGoldTask task = new SetGoldTask { Operation = OperationMethod.Subtract, valueB = new BBParameter<int> { value = 3 }, valueC = new BBParameter<int>() };
        FortuneCard prefab = FortunePrefab("robbed", FortuneCard.FortuneType.Pain, task);
        CardContainer deck = CardFixture.Container("PainDeck", Vector3.zero);
        FortuneCard card = (FortuneCard)Card.Create(prefab, deck);

        Assert.Same(strings.GoldPain, card.GetFortuneTitle());
        Assert.Same(strings.Pain, card.GetSubtitle());
        Assert.Same(strings.OperationSubtract, FortuneCard.GetOperationString(OperationMethod.Subtract, 3f));
        // Subtracting a negative amount reads as adding.
        Assert.Same(strings.OperationAdd, FortuneCard.GetOperationString(OperationMethod.Subtract, -3f));
        Assert.Same(strings.OperationAddRatio, FortuneCard.GetOperationString(OperationMethod.Multiply, 1.5f));
        Assert.Same(strings.OperationSubtractRatio, FortuneCard.GetOperationString(OperationMethod.Divide, 2f));
        // Set has no operation string.
        Assert.Null(FortuneCard.GetOperationString(OperationMethod.Set, 2f));
        // A multiply by 1.5 is shown as 50: (1.5 - 1) × 100. The second value is the given
        // string's text.
        Assert.Equal(new object[] { 50, "m_goldPain" }, FortuneCard.GetDescriptionParams(OperationMethod.Multiply, 1.5f, strings.GoldPain, strings));
        // A divide by 4 is shown as 75: (1 - 1/4) × 100. With no string the text is empty.
        Assert.Equal(new object[] { 75, string.Empty }, FortuneCard.GetDescriptionParams(OperationMethod.Divide, 4f, null, strings));
        // Add of -3 is shown as its size, 3.
        Assert.Equal(new object[] { 3, string.Empty }, FortuneCard.GetDescriptionParams(OperationMethod.Add, -3f, null, strings));
        // A fractional amount stays a float, 2.5, and is not rounded.
        Assert.Equal(new object[] { 2.5f, string.Empty }, FortuneCard.GetDescriptionParams(OperationMethod.Add, 2.5f, null, strings));
        Assert.Empty(CardFixture.Errors);
    }

    /// <summary>
    /// A count that an encounter's task sets for the sword worn in a fight of a run (a run taken up,
    /// its room's fight entered from the map) goes into the profile's equipment data when the fight
    /// is won.
    /// </summary>
    [Fact]
    public void TheCountsOfTheCardsWornInAWonFightAreKeptInTheProfile()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.BuildSavedRun(100.0f);
            scene.EnterRoom();
            // Single fails unless exactly one equipped card has the id "sword".
            EquipmentCard sword = System.Linq.Enumerable.Single(Player.Instance.InventoryData.EquippedCards, c => c.CardData.Id == "sword");
            Run(new SetEquipmentStatTask { m_equipmentStatType = EquipmentCard.EquipmentStatType.DamageBlocked, m_value = new BBParameter<int> { value = 3 } }, sword);
            Destroyable skeleton = Object.FindObjectOfType<AI>().GetComponent<Destroyable>();
            ActionMelee attack = CombatScene.PlayerAction<ActionMelee>();
            // Clicks go on until the skeleton dies; each attack must finish before the next click.
            while (!skeleton.IsDead)
            {
                CombatScene.Click(InControl.Mouse.LeftButton);
                CombatScene.RunUntil(() => !attack.IsRunning, 120, "the attack plays out");
            }

            CombatScene.RunUntil(() => CombatScene.InState<GameState_Map>(), 3000, "the game is back on the map");
            // The kept count is found in the profile by the card's id.
            EquipmentData kept = ProfileManager.Instance.Profile.EquipmentData.Find(d => d.Id == "sword");
            Assert.Equal(EquipmentCard.EquipmentStatType.DamageBlocked, kept.Type);
            Assert.Equal(3, kept.Count);
            CombatScene.AssertNoErrors();
        }
    }
}
