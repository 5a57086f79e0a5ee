/*
 * Condition that passes once at least m_numChallenges challenges in the profile have been
 * completed one or more times. m_hideWhenMet inverts the result. Without a profile it fails,
 * whatever the setting of m_hideWhenMet.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "TraitCondition_NumChallenges", menuName = "Fentera/Traits/Conditions/Num Completed Challenges")]
public class TraitCondition_NumChallenges : TraitCondition
{
    [SerializeField]
    private int m_numChallenges;

    // if true, requires num challenges to return false and vice versa
    [SerializeField]
    private bool m_hideWhenMet;

    public override bool Validate(Card a_card)
    {
        if (ProfileManager.Instance == null || ProfileManager.Instance.Profile == null)
            return false;

        List<Fentera.Data.ChallengeData> challengeData = ProfileManager.Instance.Profile.ChallengeData;
        bool hasMetTarget = HasMetTarget(challengeData, m_numChallenges);
        return m_hideWhenMet ? !hasMetTarget : hasMetTarget;
    }
    
    /// <summary>
    /// Counts down the target for each challenge completed at least once. For a target of 2 and
    /// completion counts [0, 3, 1], the target goes 2 → 1 → 0 and the method returns true. A target
    /// of 0 or less still needs one completed challenge.
    /// </summary>
    private bool HasMetTarget(List<Fentera.Data.ChallengeData> a_challengeData, int a_target)
    {
        foreach(Fentera.Data.ChallengeData data in a_challengeData)
        {
            if (data.TimesCompleted > 0)
            {
                a_target--;
                if (a_target <= 0)
                {
                    return true;
                }
            }
        }
        return false;
    }


}
