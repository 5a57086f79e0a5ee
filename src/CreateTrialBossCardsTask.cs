/*
 * Action that picks a trial's boss and support cards. It chooses one concrete support faction at
 * random from the CreatureType values that share a bit with the configured support faction,
 * falling back to the boss faction when that is NONE. It then asks TrialBossManager for a boss
 * card and a support list for that pairing and difficulty. The boss variant index selects the boss
 * names, which are written onto the owning encounter's Trial. The chosen support faction is also
 * published when that output is bound.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Create the boss and support cards of a trial
/// </summary>
[Category("Adventure")]
[Name("Create Trial Boss Cards")]
public class CreateTrialBossCardsTask : ActionTask
{
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<CreatureType> m_faction = new BBParameter<CreatureType>();

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<CreatureType> m_supportFaction = new BBParameter<CreatureType>();

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<int> m_difficulty = new BBParameter<int>();

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<CardLink> m_bossCardTarget = new BBParameter<CardLink>();

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<List<CardLink>> m_supportCardsTarget = new BBParameter<List<CardLink>>();

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<CreatureType> m_supportFactionOutput = new BBParameter<CreatureType>();

    #region ActionTask implementation
    protected override string info
    {
        get { return string.Format("Create Trial Boss Cards\nFaction: {0}\nSupport Faction: {1}\nDifficulty: {2}", m_faction, m_supportFaction, m_difficulty); }
    }
    #endregion

    /// <summary>
    /// Finds the Encounter that owns this graph. It yields a Trial only when that encounter was
    /// started from a TrialCard, and null otherwise.
    /// </summary>
    Trial Trial
    {
        get
        {
            Encounter encounter = Task.GetOwner<Encounter>(ownerSystem);
            if (encounter != null)
            {
                TrialCard card = encounter.Source as TrialCard;
                if (card != null)
                {
                    return card.Trial;
                }
            }
            return null;
        }
    }

    protected override void OnExecute()
    {
        // The output is cleared first so that a run which finds no candidate factions leaves NONE
        // rather than a stale value.
        m_supportFactionOutput.value = CreatureType.NONE;

        // If support card is NONE use boss card's faction
        CreatureType supports = m_supportFaction.value;
        if (supports == CreatureType.NONE)
        {
            supports = m_faction.value;
        }

        // create a list of supports to choose from
        List<CreatureType> possibleSupports = new List<CreatureType>();
        Array types = Enum.GetValues(typeof(CreatureType));
        foreach (var type in types)
        {
            CreatureType t = (CreatureType)type;
            // CreatureType is tested bitwise, so a combined mask such as A|B makes both A and B
            // candidates, as does any defined value overlapping the mask.
            if ((t & supports) != 0)
            {
                // t has a supported faction type
                possibleSupports.Add(t);
            }
        }
        // With no candidates, no cards are looked up and both card targets keep their earlier
        // values.
        if (possibleSupports.Count > 0)
        {
            // The integer form of Range excludes the upper bound, so the index always falls inside
            // the list.
            int randomIndex = UnityEngine.Random.Range(0, possibleSupports.Count);
            supports = possibleSupports[randomIndex];

            TrialBossManager trialBossManager = CardManager.Instance.TrialBossManager;

            int variantIndex = 0;
            // variantIndex comes back from the boss lookup. It is what keeps the names chosen
            // below matched to the boss that was picked.
            MonsterCard bossCard = trialBossManager.GetBossCard(m_faction.value, supports, m_difficulty.value, out variantIndex);
            if (bossCard != null)
            {
                m_bossCardTarget.value = new CardLink(bossCard);

                StringLink shortName, longName;
                // setup trial boss strings
                BossNames.Instance.GetCreatureName(m_faction.value, variantIndex, out shortName, out longName);

                // The names are applied only when the owner chain leads to a Trial. Otherwise the
                // boss card is still stored but no names are set.
                Trial trial = Trial;
                if (trial != null)
                {
                    trial.BossStrings.ShortName = shortName;
                    trial.BossStrings.LongName = longName;
                }
            }

            // Support cards are requested even when no boss card was found.
            List<MonsterCard> supportCards = trialBossManager.GetSupportCards(m_faction.value, supports, m_difficulty.value);
            if (supportCards != null)
            {
                m_supportCardsTarget.value = supportCards.Select(c => new CardLink(c)).ToList();
            }

            if (!m_supportFactionOutput.isNone)
            {
                m_supportFactionOutput.value = supports;
            }
        }
        
        EndAction();
    }
}
