/*
 * Int task that changes the player's poison stat. It reports the Poison keyword unless the
 * designer suppresses it.
 */
using System.Collections.Generic;
using ParadoxNotion.Design;
using UnityEngine;

/// <summary>
/// Fi task to set the poison stat
/// </summary>
[Category("Player Stats")]
[Name("Set Poison (Int)")]
public class SetPoisonTask : SetPlayerStatIntTask, IKeywordOwner
{
    /// <summary>
    /// Unlike most fields here, this one is shown in the inspector under the label Suppress
    /// Keyword.
    /// </summary>
    [SerializeField]
    [Name("Suppress Keyword")]
    public bool m_suppressKeyword = false;

    protected override IStat<int> Stat
    {
        get
        {
            return Player.Instance.Poison;
        }
    }

    public override string ValueAString
    {
        get
        {
            return "Poison";
        }
    }

    public IEnumerable<Keyword> Keywords
    {
        get
        {
            // When suppressed, the sequence is empty rather than null.
            if (!m_suppressKeyword)
            {
                yield return Keyword.Poison;
            }
        }
    }
}
