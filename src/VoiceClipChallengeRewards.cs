/// <summary>
/// Yields the rewards voice clip of the active challenge's ChallengeCard, or null when there is no
/// challenge instance or it has no card.
/// </summary>
public class VoiceClipChallengeRewards : VoiceClipRef
{
    protected override IVoiceClip VoiceClip
    {
        get
        {
            Challenge challenge = Challenge.Instance;
            if (challenge == null)
            {
                return null;
            }

            ChallengeCard challengeCard = challenge.ChallengeCard;
            if (challengeCard == null)
            {
                return null;
            }

            return challengeCard.RewardsVoiceClip;
        }
    }
}
