/*
 * A Player Stats task that runs the shared int stat-setting logic against the player's Fame stat.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Player Stats")]
[Name("Set Fame")]
public class SetFameTask : SetPlayerStatIntTask, IKeywordOwner
{

    public SetFameTask()
    {

    }

    protected override IStat<int> Stat
    {
        get
        {
            return Player.Instance.Fame;
        }
    }

    public override string ValueAString
    {
        get
        {
            return "Fame";
        }
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            // Ends at once, so enumerating Keywords for this task gives an empty sequence.
            yield break;
        }
    }
}
