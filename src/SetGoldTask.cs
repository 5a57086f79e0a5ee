/*
 * A Player Stats task that runs the shared int stat-setting logic on Player.Instance.Gold, read
 * through IStat<int>. It labels the value Gold and reports the keyword Gold.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Player Stats")]
[Name("Set Gold (Int)")]
public class SetGoldTask : SetPlayerStatIntTask, IKeywordOwner
{

    public SetGoldTask()
    {

    }

    protected override IStat<int> Stat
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
