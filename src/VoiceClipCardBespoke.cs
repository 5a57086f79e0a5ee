/// <summary>
/// Looks up a bespoke voice clip on the current encounter's card, keyed by the string given as
/// Voice's single active parameter. It returns null without an encounter or card, without exactly
/// one parameter, or when the parameter isn't a non-empty string.
/// </summary>
public class VoiceClipCardBespoke : VoiceClipRef
{
    protected override IVoiceClip VoiceClip
    {
        get
        {
            Encounter encounter = Encounter.Instance;
            if (encounter == null)
            {
                return null;
            }

            Card card = encounter.Card;
            if (card == null)
            {
                return null;
            }

            var activeParams = Voice.Instance.ActiveParams;
            if (activeParams == null || activeParams.Length != 1)
            {
                return null;
            }

            string key = activeParams[0] as string;
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            return card.GetBespokeVoiceClip(key);
        }
    }
}
