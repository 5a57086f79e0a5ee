/*
 * A Player Stats task that runs the shared int stat-setting logic on the player's Health stat.
 * Unless that is switched off, it reports the Health keyword.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Player Stats")]
[Name("Set Health (Int)")]
public class SetHealthIntTask : SetPlayerStatIntTask, IKeywordOwner
{
    /// <summary>
    /// When true, Keywords yields nothing. The stat change itself still happens, because only the
    /// keyword enumeration reads this flag.
    /// </summary>
    [SerializeField]
    [Name("Suppress Keyword")]
    public bool m_suppressKeyword;

    public SetHealthIntTask()
    {

    }

    protected override IStat<int> Stat
    {
        get
        {
            return Player.Instance.Health;
        }
    }

    public override string ValueAString
    {
        get
        {
            return "Health";
        }
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            if (!m_suppressKeyword)
            {
                yield return Keyword.Health;
            }
        }
    }
}
