/*
 * Int defence-setting task whose target stat depends on a defence type, which can be a literal or
 * a blackboard variable. It also reports the Defence keyword as an IKeywordOwner.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Fi task to set the defence stat
/// </summary>
[Category("Player Stats")]
[Name("Set Defence (Int)")]
public class SetDefenceIntTask : SetPlayerStatModifiableIntTask, IKeywordOwner
{
    [SerializeField]
    [HideInInspector]
    public BBParameter<DefenceType> m_defenceType = new BBParameter<DefenceType>();

    protected override IModifiableIntStat Stat
    {
        get
        {
            // The stat is looked up again on every read, so if the blackboard changes the defence
            // type, the next read uses the matching stat.
            return Player.Instance.GetDefenceStat(m_defenceType.value);
        }
    }

    protected override string StatName
    {
        get
        {
            return "Defence" + m_defenceType.value;
        }
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            // Always yields exactly one keyword, whatever the defence type.
            yield return Keyword.Defence;
        }
    }
}
