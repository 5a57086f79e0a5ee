/*
 * Configures the trial of the encounter that runs this graph and ends in the same frame. It passes
 * the set outcome links to the trial, then replaces the trial's dealer card, optional dealer card
 * and preferred keyword lists with the task's values. When the owner is not an encounter, or the
 * encounter's source is not a trial card, nothing is changed. GetCards exposes the same dealer
 * card links to card-holder callers and resolves them again on each enumeration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ParadoxNotion;

using System.Xml.Serialization;

[Category("Adventure")]
[Name("Setup Trial")]
public class SetupTrialTask : ActionTask, ICardHolder {
    [SerializeField][HideInInspector]
    public BBParameter<TrialOutcomeLink> m_successOutcomePrefab = new BBParameter<TrialOutcomeLink>();

    [SerializeField][HideInInspector]
    public BBParameter<TrialOutcomeLink> m_failureOutcomePrefab = new BBParameter<TrialOutcomeLink>();

    [SerializeField][HideInInspector]
    public BBParameter<List<CardLink>> m_dealerCardPrefabs = new BBParameter<List<CardLink>>();

    [SerializeField][HideInInspector]
    public BBParameter<List<CardLink>> m_optionalDealerCardPrefabs = new BBParameter<List<CardLink>>();

    [SerializeField][HideInInspector]
    public BBParameter<List<Keyword>> m_preferredRewardKeywords = new BBParameter<List<Keyword>>();

    [SerializeField][HideInInspector]
    public BBParameter<List<Keyword>> m_preferredPenaltyKeywords = new BBParameter<List<Keyword>>();

    public override IEnumerable<string> IconNames {
        get {
            yield return "task_trial";
        }
    }

    /// <summary>
    /// Walks from the owner system to its Encounter, then to the encounter's Source as a TrialCard;
    /// a null at either step returns null, which makes OnExecute skip all setup.
    /// </summary>
    private Trial Trial {
        get {
            Encounter encounter = GetOwner<Encounter>(ownerSystem);
            if (encounter != null) {
                TrialCard trialCard = encounter.Source as TrialCard;
                if (trialCard != null) {
                    return trialCard.Trial;
                }
            }
            return null;
        }
    }

    protected override void OnExecute() {
        Trial trial = Trial;
        if (trial != null) {
            // An unset outcome link leaves the trial's current link in place, unlike the lists
            // below.
            if (m_successOutcomePrefab.value != null) {
                trial.SetSuccessOutcomeLink(m_successOutcomePrefab);
            }

            if (m_failureOutcomePrefab.value != null) {
                trial.SetSuccessOutcomeLink(m_failureOutcomePrefab);
            }

            // Each list is cleared before the null check, so an unset parameter empties the
            // trial's list instead of keeping its old contents.
            trial.DealerCardPrefabs.Clear();
            if (m_dealerCardPrefabs.value != null) {
                for (int i = 0; i < m_dealerCardPrefabs.value.Count; ++i) {
                    // Links that resolve to null are dropped, so the trial list can be shorter
                    // than the configured one; for example, three links with one unresolved give
                    // two cards.
                    Card card = m_dealerCardPrefabs.value[i].Resolve();
                    if (card != null) {
                        trial.DealerCardPrefabs.Add(card);
                    }
                }
            }

            trial.OptionalDealerCardPrefabs.Clear();
            if (m_optionalDealerCardPrefabs.value != null) {
                for (int i = 0; i < m_optionalDealerCardPrefabs.value.Count; ++i) {
                    Card card = m_optionalDealerCardPrefabs.value[i].Resolve();
                    if (card != null) {
                        trial.OptionalDealerCardPrefabs.Add(card);
                    }
                }
            }

            // Keywords are copied as they are, in parameter order, with no filtering.
            trial.PreferredRewardKeywords.Clear();
            if (m_preferredRewardKeywords.value != null) {
                for (int i = 0; i < m_preferredRewardKeywords.value.Count; ++i) {
                    var keyword = m_preferredRewardKeywords.value[i];
                    trial.PreferredRewardKeywords.Add(keyword);
                }
            }

            trial.PreferredPenaltyKeywords.Clear();
            if (m_preferredPenaltyKeywords.value != null) {
                for (int i = 0; i < m_preferredPenaltyKeywords.value.Count; ++i) {
                    var keyword = m_preferredPenaltyKeywords.value[i];
                    trial.PreferredPenaltyKeywords.Add(keyword);
                }
            }
        }

        // Reached on every path, including when no trial was found.
        EndAction();
    }

    /// <summary>
    /// Lazily yields dealer cards first, then optional ones, and skips links that resolve to null;
    /// it never touches the trial, and each enumeration resolves the links again.
    /// </summary>
    public IEnumerable<Card> GetCards() {
        if (m_dealerCardPrefabs.value != null) {
            for (int i = 0; i < m_dealerCardPrefabs.value.Count; ++i) {
                Card card = m_dealerCardPrefabs.value[i].Resolve();
                if (card != null) {
                    yield return card;
                }
            }
        }

        if (m_optionalDealerCardPrefabs.value != null) {
            for (int i = 0; i < m_optionalDealerCardPrefabs.value.Count; ++i) {
                Card card = m_optionalDealerCardPrefabs.value[i].Resolve();
                if (card != null) {
                    yield return card;
                }
            }
        }
    }
}
