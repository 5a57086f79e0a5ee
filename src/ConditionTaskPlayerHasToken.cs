/*
 * Condition whose agent is a card link. It passes when the resolved card's data Id is recorded as
 * a token owner in the player profile, or matches the owner of a pending token in the token
 * manager, depending on which of the two checks are enabled.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using System.Linq;

[Name("Has Token")]
public class ConditionTaskPlayerHasToken : ConditionTask<CardLink>
{
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_checkProfile = new BBParameter<bool>();
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_checkBowl = new BBParameter<bool>();

    protected override string info
    {
        get
        {
            string msg = "Player has " + agentInfo + " token in ";
            if (m_checkProfile)
            {
                msg += "profile";
                if (m_checkBowl)
                {
                    msg += " or ";
                }
            }
            if (m_checkBowl)
            {
                msg += "bowl";
            }
            return msg;
        }
    }

    /// <summary>
    /// With both flags off, or with an unresolved link, the check fails; the profile is tested
    /// first and the bowl only if that misses.
    /// </summary>
    protected override bool OnCheck()
    {
        Card tokenOwner = agentObject.Resolve();
        if (tokenOwner != null)
        {
            if (m_checkProfile.value && ProfileManager.Instance.Profile.TokenOwners.Contains(tokenOwner.CardData.Id))
            {
                return true;
            }
            if (m_checkBowl.value && TokenManager.Instance.Pending.Any(t => { return t.Owner.Id == tokenOwner.CardData.Id; }))
            {
                return true;
            }
        }
        return false;
    }

    protected override bool OnCheckPossibility()
    {
        return OnCheck();
    }
}
