using System.Collections;
using UnityEngine;

/// <summary>
/// A challenge's introduction: the challenge's first-time splash, shown for a time with the
/// dealer's line for it.
/// </summary>
public class ChallengeSplashIntro : IntroCutscene
{
    [SerializeField]
    private float m_duration = 3f;

    public override IEnumerator Play()
    {
        Challenge challenge = Challenge.Instance;
        yield return StartCoroutine(SplashScreenUI.Instance.DisplaySplash(challenge.SplashData, challenge.StringLibrary, m_duration, challenge.ChallengeCard.ChallengeSplashClip));
    }
}
