using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

public class NodeCanvasTaskTests
{
    [Fact]
    public void ExhaustiveRollDrawsEachValueOnceThroughTheBlackboardBeforeRefilling()
    {
        TestEngine.Fresh();
        Blackboard blackboard = new GameObject("board").AddComponent<Blackboard>();
        blackboard.SetValue("size", 3);
        blackboard.SetValue("pool", new List<int>());
        blackboard.SetValue("roll", -1);

        ExhaustiveRollDnTask task = new ExhaustiveRollDnTask();
        // Each parameter is bound by name, so the task reads size and pool and writes roll through
        // the blackboard.
        TestEngine.Set(task, "m_size", new BBParameter<int> { name = "size" });
        TestEngine.Set(task, "m_values", new BBParameter<List<int>> { name = "pool" });
        TestEngine.Set(task, "m_output", new BBParameter<int> { name = "roll" });

        List<int> rolls = new List<int>();
        // With a size of 3, the first three rolls use up the pool. The fourth comes from a
        // refilled pool.
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(NodeCanvas.Status.Success, task.ExecuteAction(Agent.Null, blackboard, null));
            rolls.Add(((Variable<int>)blackboard.GetVariable("roll", typeof(int))).value);
        }

        List<int> firstThree = rolls.GetRange(0, 3);
        firstThree.Sort();
        Assert.Equal(new List<int> { 0, 1, 2 }, firstThree);
        // The refilled pool may give any of 0, 1 or 2.
        Assert.InRange(rolls[3], 0, 2);
    }
}
