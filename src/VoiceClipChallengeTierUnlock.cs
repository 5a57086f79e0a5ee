/// <summary>
/// Returns the map-unlock voice clip of the highest tier in the current challenge set that
/// GetHighestAvailableTier finds from the profile's challenge data. It returns null when the
/// challenge manager, the set or such a tier is missing.
/// </summary>
public class VoiceClipChallengeTierUnlock : VoiceClipRef
{
    protected override IVoiceClip VoiceClip
    {
        get
        {
            ChallengeManager challengeManager = ChallengeManager.Instance;
            if (challengeManager == null)
            {
                return null;
            }

            ChallengeSet challengeSet = challengeManager.ChallengeSet;
            if (challengeSet == null)
            {
                return null;
            }

            var challengeTier = challengeSet.GetHighestAvailableTier(ProfileManager.Instance.Profile.ChallengeData);
            if (challengeTier == null)
            {
                return null;
            }

            return challengeTier.ChallengeMapUnlockVoiceClip;
        }
    }
}
