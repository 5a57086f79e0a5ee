/// <summary>
/// Chooses a per-level voice clip for the active challenge's dungeon. On the last level it returns
/// the card's dedicated last-level clip. Otherwise LevelIndex selects from DungeonLevelVoiceClips,
/// so index 1 gives the second entry. An index outside the array gives null, as does a missing
/// challenge, card or dungeon.
/// </summary>
public class VoiceClipChallengeDungeonLevel : VoiceClipRef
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

            Dungeon dungeon = challenge.Dungeon;
            if (dungeon == null)
            {
                return null;
            }

            if (dungeon.IsOnLastLevel)
            {
                return challengeCard.LastDungeonLevelVoiceClip;
            }
            else
            {
                int levelIndex = dungeon.LevelIndex;
                if (levelIndex >= 0 && levelIndex < challengeCard.DungeonLevelVoiceClips.Length)
                {
                    return challengeCard.DungeonLevelVoiceClips[levelIndex];
                }
            }

            return null;
        }
    }
}
