/// <summary>
/// Finds the inspire voice clip for the Companion passed as Voice's single active parameter. It
/// follows the companion's AI component to its spawner, then to the spawner's CompanionCard.
/// Brimstone-rarity cards use their Brimstone clip; every other rarity uses the standard one. Each
/// missing step gives null, checked with ReferenceEquals, which bypasses Unity's overloaded
/// equality.
/// </summary>
public class VoiceClipCompanionInspire : VoiceClipRef
{
    protected override IVoiceClip VoiceClip
    {
        get
        {
            var activeParams = Voice.Instance.ActiveParams;
            if (activeParams == null || activeParams.Length != 1)
            {
                return null;
            }

            Companion companion = activeParams[0] as Companion;
            if (ReferenceEquals(companion, null))
            {
                return null;
            }

            AI ai = companion.GetComponent<AI>();
            if (ReferenceEquals(ai, null))
            {
                return null;
            }

            AISpawner spawner = ai.Spawner;
            if (ReferenceEquals(spawner, null))
            {
                return null;
            }

            CompanionCard companionCard = spawner.Card as CompanionCard;
            if (ReferenceEquals(companionCard, null))
            {
                return null;
            }

            switch (companionCard.Rarity)
            {
                case CardRarity.Brimstone:
                    return companionCard.BrimstoneInspireVoiceClip;

                default:
                    return companionCard.InspireVoiceClip;
            }
        }
    }
}
