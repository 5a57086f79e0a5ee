/*
 * A Player Stats task that runs the shared modifiable-int logic on Player.Instance.MaxHealth, read
 * as an IModifiableIntStat. It uses the display name Max Health and reports the single MaxHealth
 * keyword.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Player Stats")]
[Name("Set Max Health (Int)")]
public class SetMaxHealthIntTask : SetPlayerStatModifiableIntTask, IKeywordOwner
{
    public SetMaxHealthIntTask()
    {
    }

    protected override IModifiableIntStat Stat
    {
        get
        {
            return Player.Instance.MaxHealth;
        }
    }

    protected override string StatName
    {
        get
        {
            return "Max Health";
        }
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            yield return Keyword.MaxHealth;
        }
    }
}
