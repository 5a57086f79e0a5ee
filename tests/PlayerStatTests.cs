using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's stats as the stat tasks of encounter cards change them, and the health card that
/// shows them.
/// </summary>
public class PlayerStatTests
{
    /// <summary>
    /// Builds a task with a fixed operand in valueB and an empty valueC parameter.
    /// </summary>
    private static T Task<T>(OperationMethod a_operation, float a_value) where T : SetModifiableFloatTaskTemplate, new()
    {
        T task = new T();
        task.Operation = a_operation;
        task.valueB = new BBParameter<float> { value = a_value };
        task.valueC = new BBParameter<float>();
        return task;
    }

    private static void Run(ActionTask a_task)
    {
        // Runs with no agent or blackboard. The task must still succeed.
        Assert.Equal(NodeCanvas.Status.Success, a_task.ExecuteAction(Agent.Null, null, null));
    }

    [Fact]
    public void MaxHealthTasksChangeOffsetAndMultiplierThatABaseChangeKeeps()
    {
        CardFixture.Fresh();
        Player player = CardFixture.Player(10f);
        SetMaxHealthTask offset = Task<SetMaxHealthTask>(OperationMethod.Add, 2f);
        offset.Modifiable = SetModifiableFloatTaskTemplate.ModifiableType.Offset;
        SetMaxHealthTask multiplier = Task<SetMaxHealthTask>(OperationMethod.Multiply, 2f);
        multiplier.Modifiable = SetModifiableFloatTaskTemplate.ModifiableType.Multiplier;
        SetMaxHealthTask baseValue = Task<SetMaxHealthTask>(OperationMethod.Add, 6f);
        List<float> updates = new List<float>();
        player.MaxHealth.OnUpdated += (m, d) => updates.Add(d);

        Run(offset);
        Run(multiplier);
        // The base is 10, the offset 2 and the multiplier 2: (10 + 2) * 2 = 24.
        Assert.Equal(24f, (float)player.MaxHealth.Get());

        // Adding 6 applies to the shown value, 24 + 6 = 30. The base absorbs it through the
        // modifiers: 30 / 2 - 2 = 13.
        Run(baseValue);

        Assert.Equal(30f, (float)player.MaxHealth.Get());
        Assert.Equal(13f, player.MaxHealth.BaseValue);
        Assert.Equal(2f, player.MaxHealth.GetOffset());
        Assert.Equal(2f, player.MaxHealth.GetMultiplier());
        // Listeners hear each change to the shown value: 10 to 12, 12 to 24, 24 to 30.
        Assert.Equal(new List<float> { 2f, 12f, 6f }, updates);
        EngineLoop.RunFrame();
        // After a frame no StatModification components are left on the player.
        Assert.Empty(player.GetComponents<StatModification>());
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void HealthStaysBetweenZeroAndMaxHealthAndListenersHearTheRealChange()
    {
        CardFixture.Fresh();
        Player player = CardFixture.Player(10f);
        player.Health.Set(8f);
        List<float> updates = new List<float>();
        player.Health.OnUpdated += (m, d) => updates.Add(d);
        SetHealthTask heal = new SetHealthTask { Operation = OperationMethod.Add, valueB = new BBParameter<float> { value = 5f }, valueC = new BBParameter<float>() };
        SetHealthTask hurt = new SetHealthTask { Operation = OperationMethod.Subtract, valueB = new BBParameter<float> { value = 20f }, valueC = new BBParameter<float>() };

        // 8 + 5 is capped at the max of 10, so listeners hear +2. Then 10 - 20 stops at 0 and they
        // hear -10.
        Run(heal);
        Assert.Equal(10f, player.Health.Get());
        Run(hurt);

        Assert.Equal(0f, player.Health.Get());
        Assert.Equal(new List<float> { 2f, -10f }, updates);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void QueuedGoldChangesWaitForTheQueueAndApplyInOrder()
    {
        CardFixture.Fresh();
        Player player = CardFixture.Player(10f);
        player.Gold.SetMode(StatMode.Queue);
        List<int> updates = new List<int>();
        player.Gold.OnUpdated += (m, d) => updates.Add(d);
        bool applied = false;

        player.Gold.Set(5);
        player.Gold.Set(2);
        // In queue mode a Set only queues the change. Get keeps the old value until ApplyQueue.
        Assert.Equal(0, player.Gold.Get());
        player.Gold.ApplyQueue(() => applied = true);

        // Each change keeps the diff it had when it was queued.
        Assert.Equal(new List<int> { 5, 2 }, updates);
        Assert.Equal(7, player.Gold.Get());
        Assert.True(applied);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void HealthCardShowsHealthOverMaxHealthAsTheyChange()
    {
        CardFixture.Setup();
        Player player = CardFixture.Player(10f);
        HealthStatCard prefab = CardFixture.Prefab<HealthStatCard>("health");
        CardContainer hand = CardFixture.Container("StatHand", Vector3.zero);
        hand.Hide();
        HealthStatCard card = (HealthStatCard)Card.Create(prefab, hand);
        List<float> fills = new List<float>();
        card.OnUpdateArtFill += f => fills.Add(f);
        card.InitStat();
        // The value reads as health over max health.
        Assert.Equal("10/10", card.GetStatValueString());

        player.Health.Set(7f);
        EngineLoop.RunFrame();
        Assert.Equal("7/10", card.GetStatValueString());
        player.MaxHealth.Set(14f);
        EngineLoop.RunFrame();

        Assert.Equal("7/14", card.GetStatValueString());
        Assert.Equal(new List<float> { 1f }, fills);
        Assert.Empty(CardFixture.Errors);
    }
}
