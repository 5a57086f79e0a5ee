/*
 * A Player Stats task that runs the shared int stat-setting logic on Player.Instance.Food, read
 * through IStat<int>. It labels the value Food and reports the single keyword Food.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Player Stats")]
[Name("Set Food (Int)")]
public class SetFoodTask : SetPlayerStatIntTask, IKeywordOwner
{

    public SetFoodTask()
    {

    }

    protected override IStat<int> Stat
    {
        get
        {
            return Player.Instance.Food;
        }
    }

    public override string ValueAString
    {
        get
        {
            return "Food";
        }
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            yield return Keyword.Food;
        }
    }
}
