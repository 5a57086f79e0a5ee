using UnityEngine;

/// <summary>
/// A tab of the challenge map's navigation standing for one challenge.
/// </summary>
public class UIChallengeNavTab : UINavTab
{
    private ChallengeCard m_challengeCardPrefab;

    public ChallengeCard ChallengeCardPrefab
    {
        get { return m_challengeCardPrefab; }
    }

    public void Set(ChallengeCard a_challengeCardPrefab)
    {
        m_challengeCardPrefab = a_challengeCardPrefab;
        SetTitle(a_challengeCardPrefab.Title, a_challengeCardPrefab.StringLibrary);
    }
}
