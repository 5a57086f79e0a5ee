/*
 * A Player Stats task that runs the shared float stat-setting logic on Player.Instance.Gold, read
 * through IStat<float>. It labels the value Gold and reports the single keyword Gold.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Player Stats")]
[Name("Set Gold (Float)")]
public class SetGoldFloatTask : SetPlayerStatFloatTask, IKeywordOwner
{


    public SetGoldFloatTask()
    {

    }

    protected override IStat<float> Stat
    {
        get
        {
            return Player.Instance.Gold;
        }
    }
    public override string ValueAString
    {
        get
        {
            return "Gold";
        }
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            yield return Keyword.Gold;
        }
    }
}
