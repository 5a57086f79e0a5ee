/// <summary>
/// Returns the map voice clip of the active challenge's card only when the challenge status is
/// Success or SuccessToken. Any other status, or a missing challenge or card, gives null.
/// </summary>
public class VoiceClipChallengeMap : VoiceClipRef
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

            if (challenge.Status == Challenge.StatusType.Success || challenge.Status == Challenge.StatusType.SuccessToken)
            {
                return challengeCard.MapVoiceClip;
            }

            return null;
        }
    }
}
