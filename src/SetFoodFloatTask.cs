/*
 * A Player Stats task that runs the shared float stat-setting logic on Player.Instance.Food, read
 * through IStat<float>. It labels the value Food and reports the single keyword Food.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Player Stats")]
[Name("Set Food (Float)")]
public class SetFoodFloatTask : SetPlayerStatFloatTask, IKeywordOwner
{


    public SetFoodFloatTask()
    {

    }

    protected override IStat<float> Stat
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
